// Stand-in for the device's build of Xamarin.Essentials: Launcher. Every address can be opened;
// the host prints what it would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(Uri uri) =>
            Task.FromResult(true);

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[device] launcher: {uri.OriginalString}");
            return Task.CompletedTask;
        }
    }
}
