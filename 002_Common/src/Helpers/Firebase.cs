/*
 * Sends screen views, clicks, calls, sign-ups and errors to the platform IFirebaseAnalyticsService
 * resolved through DependencyService. Page, Call and Click do nothing while
 * Settings.IsRunningDebugMode is set, but SignUp and TrackError log regardless. Every event except
 * sign-up passes Auth.Id as its third argument.
 */
using Common.Models;
using Common.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Helpers
{
    public static class Firebase
    {
        private const string KeyPageType = "app_page_type";
        private const string KeyTitle = "app_title";
        private const string KeyAction = "app_action";
        private const string KeyUrl = "app_url";

        /// <summary>
        /// Holds the emails already logged as sign-ups in this process, so repeated sign-ups with
        /// the same email are skipped.
        /// </summary>
        private static ConcurrentBag<string> _signUpTracker { get; set; } = new ConcurrentBag<string>();
        
        public static void Page(Type obj, string title)
        {
            if (Settings.IsRunningDebugMode)
                return;
            
            DependencyService.Get<IFirebaseAnalyticsService>().LogScreen(title, obj.FullName);
        }

        private const string EventSignUp = "sign_up";
        
        public static void SignUp(string email)
        {
            if (_signUpTracker == null)
                _signUpTracker = new ConcurrentBag<string>();
            
            if(_signUpTracker.Contains(email))
                return;
            
            // The email is passed in the position where other events pass Auth.Id, and no
            // properties are sent.
            DependencyService.Get<IFirebaseAnalyticsService>().LogEvent(EventSignUp, null, email);
            
            _signUpTracker.Add(email);
        }
        
        public static void TrackError(Exception e, Dictionary<string, string> data = null)
        {
            DependencyService.Get<IFirebaseAnalyticsService>().LogError(e, data, Auth.Id);
        }

        public static void Call(Type obj, string action, string url, string title)
        {
            if (Settings.IsRunningDebugMode)
                return;
            
            DependencyService.Get<IFirebaseAnalyticsService>().LogEvent("Call", _Properties(obj, title, action, url), Auth.Id);
        }

        public static void Click(Type obj, string title)
        {
            if (Settings.IsRunningDebugMode)
                return;
            
            DependencyService.Get<IFirebaseAnalyticsService>().LogEvent("Click", _Properties(obj, title), Auth.Id);
        }

        private static Dictionary<string, string> _Properties (Type obj, string title, string action = null, string url = null)
        {
            // Page type and title are always present, while action and url are added only when
            // non-empty. For example, Click(typeof(X), "Save") sends just app_page_type and
            // app_title.
            var result = new Dictionary<string, string> {
                { KeyPageType, obj.FullName },
                { KeyTitle, title },
            };
            
            if (!string.IsNullOrEmpty(action))
                result.Add(KeyAction, action);
                
            if (!string.IsNullOrEmpty(url))
                result.Add(KeyUrl, url);

            return result;
        }
    }
}
