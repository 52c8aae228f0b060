// Stands in for the Android head's INotification: notifications are enabled, and there is no
// system settings screen to open.
using System;
using Common.Services;

namespace Host.Services
{
    public class Notification : INotification
    {
        public bool IsEnabled()
        {
            return true;
        }

        public bool IsSettingsAvailable()
        {
            return false;
        }

        public void OpenSettings()
        {
            Console.WriteLine("host: open the notification settings");
        }
    }
}
