/*
 * Decides whether a page's appearing event should be acted on. It combines a check that the page
 * is the one actually shown in its navigation or tab container with a per-route time throttle. The
 * throttle keeps the last accepted time for each route key in a static dictionary shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using Common.Models.Route;
using Common.Pages;
using Xamarin.Forms;

namespace Common.Helpers
{
    public static class NavigationHelper
    {
        private static readonly Dictionary<string, DateTime> Map = new Dictionary<string, DateTime>();
        
        /// <summary>
        /// Rejects when the page is not shown, and passes when there is no request. Otherwise it
        /// rejects a repeat of the same route key within ms milliseconds of its last acceptance:
        /// two calls 300 ms apart with the default 500 give true, then false. Rejected calls leave
        /// the stored time unchanged, so the window runs from the last accepted call.
        /// </summary>
        public static bool ValidatesOnAppearing(this INavigation navigation, Page page, RouteRequest req, int ms = 500)
        {
            if (!navigation.ValidatesOnAppearing(page))
            {
                return false;
            }

            if (req == null)
            {
                return true;
            }
            
            var now = DateTime.Now;
            var key = Router.Service(req, true);
            
            if (Map.ContainsKey(key))
            {
                if ((now - Map[key]).TotalMilliseconds <= ms)
                {
                    return false;
                }
            }

            Map[key] = now;

            return true;
        }

        /// <summary>
        /// iOS always passes. Elsewhere the parent must be a CustomNavigationPage, or a TabbedPage
        /// whose current page is this one. That TabbedPage must be top-level, itself the current
        /// page of an outer TabbedPage, or hosted in a CustomNavigationPage. Any other parent,
        /// including null, fails.
        /// </summary>
        public static bool ValidatesOnAppearing(this INavigation navigation, Page page)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return true;
            }

            var parent = page.Parent;
            
            switch (parent)
            {
                case CustomNavigationPage _:
                    return true;
                
                case TabbedPage tabbed when tabbed.CurrentPage == page && tabbed.Parent == null:
                case TabbedPage tabbed1 when tabbed1.CurrentPage == page && tabbed1.Parent != null && tabbed1.Parent is TabbedPage tabbedPage2 && tabbedPage2.CurrentPage == tabbed1:
                case TabbedPage tabbed2 when tabbed2.CurrentPage == page && tabbed2.Parent != null && tabbed2.Parent is CustomNavigationPage:
                    return true;
            }

            return false;
        }
    }
}
