/*
 * Saves image bytes asynchronously and yields a string result.
 */
using System.Threading.Tasks;

namespace Common.Services
{
    public interface IMediaService
    {
        Task<string> Save(byte[] image);
    }
}
