// Stands in for the Android head's IGoogle (Google Play services and the push token): services
// are there, and the token is a fixed one for this stand-in device.
using System.Threading.Tasks;
using Common.Services;

namespace Host.Services
{
    public class Google : IGoogle
    {
        public bool IsPlayServicesAvailable()
        {
            return true;
        }

        public Task<string> GetToken()
        {
            return Task.FromResult("host-device-token");
        }
    }
}
