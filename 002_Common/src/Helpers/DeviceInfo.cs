/*
 * Reports device details and compares the operating-system version with per-platform minimums,
 * treating any failure as success. IsVersionOptimized uses the fixed minimums 7.0 for iOS, 5.0 for
 * Android and 0.0 for every other platform.
 */
using Common.Models;
using Common.Services;
using Xamarin.Forms;
using System;

namespace Common.Helpers
{
    public static class DeviceInfo
    {
        private const string OptimizedVersionIos = "7.0";
        private const string OptimizedVersionAndroid = "5.0";
        private const string OptimizedVersionWindows = "0.0";
        
        public static bool IsVersionOptimized()
        {
            return IsVersionGreaterThanOrEqual(OptimizedVersionIos, OptimizedVersionAndroid, OptimizedVersionWindows);
        }

        public static string Details()
        {
            try
            {
                // Returns the model, OS version and manufacturer separated by pipes. If Essentials
                // throws, it returns only the platform name, or an empty string on other
                // platforms.
                return Xamarin.Essentials.DeviceInfo.Model + "|" + 
                       Xamarin.Essentials.DeviceInfo.VersionString + "|" + 
                       Xamarin.Essentials.DeviceInfo.Manufacturer;
            }
            catch
            {
                if (Device.RuntimePlatform == Device.Android)
                    return Device.Android;

                if (Device.RuntimePlatform == Device.iOS)
                    return Device.iOS;

                if (Device.RuntimePlatform == Device.UWP)
                    return Device.UWP;

                return "";
            }
        }
        
        public static bool IsVersionGreaterThanOrEqual(string ios, string android, string windows)
        {
            try
            {
                var curr = Xamarin.Essentials.DeviceInfo.VersionString;

                // Each minimum is compared with the current version, so iOS 14.4 passes the 7.0
                // check. A version string that Version.Parse rejects, such as a single-component
                // "10", lands in the catch and counts as true.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return Version.Parse(ios) <= Version.Parse(curr);
                    case Device.Android:
                        return Version.Parse(android) <= Version.Parse(curr);
                    default:
                        return Version.Parse(windows) <= Version.Parse(curr);
                }
            }
            catch
            {
               return true;
            }
        }
        
        public static DeviceOrientations Orientation()
        {
            // Delegates to the platform's registered IApplicationInfo implementation.
            return DependencyService.Get<IApplicationInfo>().GetOrientation();
        }
    }
}
