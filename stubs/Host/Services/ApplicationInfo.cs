// Stands in for the Android head's IApplicationInfo: the package name, font scale 1, portrait,
// and a launcher badge and notification tray that only print what they would show.
using System;
using Common.Models;
using Common.Services;

namespace Host.Services
{
    public class ApplicationInfo : IApplicationInfo
    {
        public string Bundle()
        {
            return "common.droid";
        }

        public double GetFontScale()
        {
            return 1;
        }

        public DeviceOrientations GetOrientation()
        {
            return DeviceOrientations.Portrait;
        }

        public void SetBadge(int count)
        {
            Console.WriteLine($"host: badge {count}");
        }

        public void RemoveBadge()
        {
            Console.WriteLine("host: badge removed");
        }

        public void ClearNotifications()
        {
        }

        public void Style()
        {
        }
    }
}
