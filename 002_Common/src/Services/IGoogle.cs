/*
 * Checks Play Services availability and fetches a token string asynchronously.
 */
using System.Threading.Tasks;

namespace Common.Services
{
    public interface IGoogle
    {
        bool IsPlayServicesAvailable();

        Task<string> GetToken();
    }
}
