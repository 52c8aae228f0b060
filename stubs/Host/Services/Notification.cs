// Stands in for the Android head's INotification: notifications are enabled, and there is no
// system settings screen to open; and for its push service, which posts a notification with the
// sound unless the app turned it off (PropertyStorage.IsNotificationsSoundDisabled).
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

        /// <summary>
        /// A push notification that opens the address: the line the phone shows for it.
        /// </summary>
        public static string Post(string url)
        {
            return $"NOTIFICATION {url} ({(Common.Models.PropertyStorage.IsNotificationsSoundDisabled ? "silent" : "with sound")})";
        }

        public void OpenSettings()
        {
            Console.WriteLine("host: open the notification settings");
        }
    }
}
