// Stand-in for the device's build of Xamarin.Essentials: AppTheme (the numbers are stored by the
// app and must not change).
namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified = 0,
        Light = 1,
        Dark = 2
    }
}
