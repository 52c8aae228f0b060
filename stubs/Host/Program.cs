// Stands in for the app's Android head (MainActivity): Xamarin.Forms' platform set-up, the head's
// services, the screen's size, then LoadApplication(App.Instance) and the app's lifecycle, on the
// stand-in phone (Phone.cs). Start: dotnet run --project stubs/Host
using System;
using Common;
using Common.Models;
using Host.Services;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new Phone();
            HeadServices.Register();
            return phone.Run(_LoadApplication, Console.In, Console.Out);
        }

        // ---- The app: MainActivity's LoadApplication(App.Instance). Needs App.cs in the build. ----
        private static Xamarin.Forms.Application _LoadApplication()
        {
            App.DisplayScreenWidth = Platform.FormsPlatform.ScreenSize.Width;
            App.DisplayScreenHeight = Platform.FormsPlatform.ScreenSize.Height;
            App.DeviceOrientation = DeviceOrientations.Portrait;
            // MainActivity's handler: the screen's rotation locked (portrait) or let free.
            App.Instance.LockOrientationChangeRequested += (sender, locked) => Console.WriteLine(locked ? "[device] orientation locked" : "[device] orientation unlocked");
            return App.Instance;
        }
    }
}
