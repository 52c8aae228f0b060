/*
 * Wraps Xamarin.Forms MessagingCenter behind named send and subscribe pairs for navigation
 * requests, badges, login redirects, resume and sleep, and reloads. Each pair shares a sender
 * constant and a message string. A send reaches a subscription only when the message and the
 * argument types match. Most subscribe methods first unsubscribe the same subscriber and message,
 * so calling them again replaces the earlier callback instead of adding a second one.
 */
using System;
using Common.DataModels;
using Xamarin.Forms;

namespace Common.Models
{
    public static class Messaging
    {
        private const string SenderBadge = "Badge";

        private const string SenderBadgeReload = "BadgeReload";
        private const string SenderBadgeReloadMessage = "BadgeReloadMessage";

        private const string SenderNavigationReload = "NavigationReload";
        private const string SenderNavigationReloadMessage = "NavigationReloadMessage";

        private const string SenderAccountPageReload = "AccountPageReload";
        private const string SenderAccountPageReloadMessage = "AccountPageReloadMessage";

        private const string SenderWebSync = "WebSync";
        private const string SenderWebSyncMessage = "WebSyncMessage";

        private const string SenderOnResume = "OnResume";
        private const string SenderOnResumeMessage = "OnResumeMessage";

        private const string SenderOnSleep = "OnSleep";
        private const string SenderOnSleepMessage = "OnSleepMessage";

        private const string NavigateToKey = "NavigateTo";

        /// <summary>
        /// The key serves as both sender and message; the callback receives the key as its first
        /// argument and the url as its second.
        /// </summary>
        public static void SendNavigateTo(string url)
        {
            MessagingCenter.Send(NavigateToKey, NavigateToKey, url);
        }
        
        public static void SubscribeNavigateTo(Action<string, string> callback)
        {
            // Unsubscribe must name the same subscriber, message and type arguments as Subscribe,
            // here <string, string>, or the old callback stays registered.
            MessagingCenter.Unsubscribe<string, string>(NavigateToKey, NavigateToKey);
            MessagingCenter.Subscribe(NavigateToKey, NavigateToKey, callback);
        }

        /// <summary>
        /// The badge type's name is the message, so each BadgeType gets its own channel and a
        /// callback for one type never sees values sent for another.
        /// </summary>
        public static void SetBadge(BadgeType type, NotificationItem value)
        {
            MessagingCenter.Send(SenderBadge, type.ToString(), value);
        }

        public static void Badge(BadgeType type, Action<string, NotificationItem> callback)
        {
            MessagingCenter.Unsubscribe<string, NotificationItem>(SenderBadge, type.ToString());
            MessagingCenter.Subscribe(SenderBadge, type.ToString(), callback);
        }

        #region RedirectToLogin

        private const string SenderRedirectToLogin = "RedirectToLogin";
        private const string SenderRedirectToLoginMessage = "RedirectToLoginMessage";

        public static void SetRedirectToLogin()
        {
            MessagingCenter.Send(SenderRedirectToLogin, SenderRedirectToLoginMessage);
        }
        
        /// <summary>
        /// Without a subscriber, all callers share the sender constant as subscriber, so only the
        /// latest callback stays. Passing distinct subscriber objects lets several callbacks
        /// coexist, each replaced only by a later call with the same object.
        /// </summary>
        public static void RedirectToLogin(System.Action<string> callback, object subscriber = null)
        {
            MessagingCenter.Unsubscribe<string>(subscriber ?? SenderRedirectToLogin, SenderRedirectToLoginMessage);
            MessagingCenter.Subscribe(subscriber ?? SenderRedirectToLogin, SenderRedirectToLoginMessage, callback);
        }

        #endregion
        
        public static void SetOnResume()
        {
            MessagingCenter.Send(SenderOnResume, SenderOnResumeMessage);
        }
        
        /// <summary>
        /// Follows the same subscriber rule as RedirectToLogin.
        /// </summary>
        public static void OnResume(System.Action<string> callback, object subscriber = null)
        {
            MessagingCenter.Unsubscribe<string>(subscriber ?? SenderOnResume, SenderOnResumeMessage);
            MessagingCenter.Subscribe(subscriber ?? SenderOnResume, SenderOnResumeMessage, callback);
        }
        
        public static void SetOnSleep()
        {
            MessagingCenter.Send(SenderOnSleep, SenderOnSleepMessage);
        }
        
        public static void OnSleep(System.Action<string> callback, object subscriber = null)
        {
            MessagingCenter.Unsubscribe<string>(subscriber ?? SenderOnSleep, SenderOnSleepMessage);
            MessagingCenter.Subscribe(subscriber ?? SenderOnSleep, SenderOnSleepMessage, callback);
        }

        public static void SetNavigationReload()
        {
            MessagingCenter.Send(SenderNavigationReload, SenderNavigationReloadMessage);
        }

        /// <summary>
        /// The subscriber is fixed to the sender constant, so only one navigation reload callback
        /// is active at a time.
        /// </summary>
        public static void NavigationReload(System.Action<string> callback)
        {
            MessagingCenter.Unsubscribe<string>(SenderNavigationReload, SenderNavigationReloadMessage);
            MessagingCenter.Subscribe(SenderNavigationReload, SenderNavigationReloadMessage, callback);
        }

        public static void SetNavigationBadgeReload()
        {
            MessagingCenter.Send(SenderBadgeReload, SenderBadgeReloadMessage);
        }

        public static void NavigationBadgeReload(System.Action<string> callback)
        {
            MessagingCenter.Unsubscribe<string>(SenderBadgeReload, SenderBadgeReloadMessage);
            MessagingCenter.Subscribe(SenderBadgeReload, SenderBadgeReloadMessage, callback);
        }

        public static void SetWebSync(string value)
        {
            MessagingCenter.Send(SenderWebSync, SenderWebSyncMessage, value);
        }

        /// <summary>
        /// Unlike the other subscribe methods, this does not unsubscribe first, so every call adds
        /// another callback until WebSyncUnsubscribe removes them all for this sender.
        /// </summary>
        public static void WebSyncSubscribe(System.Action<string, string> callback)
        {
            MessagingCenter.Subscribe(SenderWebSync, SenderWebSyncMessage, callback);
        }

        public static void WebSyncUnsubscribe()
        {
            MessagingCenter.Unsubscribe<string, string>(SenderWebSync, SenderWebSyncMessage);
        }

        public static void SetAccountPageReload()
        {
            MessagingCenter.Send(SenderAccountPageReload, SenderAccountPageReloadMessage);
        }

        public static void AccountPageReload(System.Action<string> callback)
        {
            MessagingCenter.Unsubscribe<string>(SenderAccountPageReload, SenderAccountPageReloadMessage);
            MessagingCenter.Subscribe(SenderAccountPageReload, SenderAccountPageReloadMessage, callback);
        }
    }
}
