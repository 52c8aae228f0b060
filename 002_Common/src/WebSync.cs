using Common.Helpers;
using Common.Models;
using Common.Services;
using Xamarin.Forms;

namespace Common
{
    /// <summary>
    /// The signed-in member's real-time channel: the platform's IWebSync connects to
    /// Settings.WebsyncUrl on the channel "/app{id}" and hands each message to
    /// Messaging.SetWebSync.
    /// </summary>
    public static class WebSync
    {
        /// <summary>
        /// Does nothing while no member is signed in.
        /// </summary>
        public static void Connect()
        {
            if (!Auth.IsAuthenticated)
                return;

            var channel = string.Format(Settings.WebSyncChannelFormat, Auth.Id);

            DependencyService.Get<IWebSync>()?.Connect(Settings.WebsyncUrl.FixSchema(), channel, Messaging.SetWebSync);
        }

        public static void Disconnect()
        {
            DependencyService.Get<IWebSync>()?.Disconnect();
        }
    }
}
