/*
 * Keeps the dark-mode choice in PropertyStorage and keeps it in step with the OS theme. Set
 * records the flag and a stored theme, restyles the app and notifies App.Instance. Init rebuilds
 * the flag from the stored theme at startup, and Toggle flips the flag through Set.
 */
using Common.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models
{
    public static class DarkModeModel
    {
        public static void Set(bool value)
        {
            PropertyStorage.IsDarkModeEnabled = value;

            PropertyStorage.AppTheme = value ? AppTheme.Dark : AppTheme.Light;

            // && binds tighter than ||, so this holds when the chosen theme equals the OS theme,
            // and storing Unspecified lets Init follow the OS later. Example: picking dark on a
            // dark OS stores Unspecified, so after the OS turns light, Init sets the flag to
            // false.
            if (
                PropertyStorage.AppTheme == AppTheme.Dark && 
                    Application.Current.RequestedTheme == OSAppTheme.Dark ||
                PropertyStorage.AppTheme == AppTheme.Light && 
                    Application.Current.RequestedTheme == OSAppTheme.Light
            )
            {
                PropertyStorage.AppTheme = AppTheme.Unspecified;
            }

            DependencyService.Get<Services.IApplicationInfo>().Style();

            // The listener gets Dark or Light from the flag even when Unspecified was stored
            // above.
            App.Instance.OnThemeChanged(
                PropertyStorage.IsDarkModeEnabled ? AppTheme.Dark : AppTheme.Light
            );
        }

        public static void Init()
        {
            if (PropertyStorage.AppTheme == AppTheme.Unspecified)
            {
                PropertyStorage.IsDarkModeEnabled =
                    Application.Current.RequestedTheme == OSAppTheme.Dark;
            }
            else
            {
                PropertyStorage.IsDarkModeEnabled =
                    PropertyStorage.AppTheme == AppTheme.Dark;
            }
        }

        public static void Toggle()
        {
            Set(!PropertyStorage.IsDarkModeEnabled);
        }
    }
}
