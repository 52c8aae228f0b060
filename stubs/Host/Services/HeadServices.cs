// Stands in for the Android head's service registrations (its [assembly: Dependency] services):
// each interface the app takes from DependencyService gets the host's device stand-in.
using Common.Helpers;
using Common.Services;
using Xamarin.Forms;

namespace Host.Services
{
    /// <summary>
    /// Register maps thirteen app interfaces to implementations in DependencyService; Program.Main
    /// calls it before phone.Run loads the app.
    /// </summary>
    public static class HeadServices
    {
        public static void Register()
        {
            DependencyService.Register<IFileHelper, Common.Droid.Helpers.FileHelper>();
            DependencyService.Register<IDeviceInfo, DeviceInfo>();
            DependencyService.Register<IApplicationInfo, ApplicationInfo>();
            DependencyService.Register<IKeyboard, Keyboard>();
            DependencyService.Register<INotification, Notification>();
            DependencyService.Register<IMediaService, MediaService>();
            DependencyService.Register<IGoogle, Google>();
            DependencyService.Register<IDrawableManager, DrawableManager>();
            DependencyService.Register<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
            DependencyService.Register<IWebAuthenticator, WebAuthenticator>();
            DependencyService.Register<IWebSync, WebSync>();
            DependencyService.Register<IHuaweiInAppBilling, HuaweiInAppBilling>();
            DependencyService.Register<Common.Models.IAudioRecorderService, AudioRecorderService>();
        }
    }
}
