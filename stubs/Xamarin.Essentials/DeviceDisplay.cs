// Stand-in for the device's build of Xamarin.Essentials: DeviceDisplay. The host has no screen
// to keep on; the value is held.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }
}
