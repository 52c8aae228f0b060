/*
 * Lists members the user has not yet viewed, using the base page's paging and route cache under
 * the MemberAround key with short validity. After each page of results arrives, the IDs of the
 * members shown are sent to the server as seen, so they drop out of later results. The page
 * refreshes itself every three minutes, and can add a filter toolbar button that opens
 * UnseenFilterPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Pages.Members
{
    // ReSharper disable once InheritdocConsiderUsage
    public class UnseenPage : BasePage
    {
        public const string RouterRequestPath = "members/unseen";

        public UnseenPage(bool filter = false)
            : base(new RouteRequest("members/unseen", null, new RouteRequestCache(RouterRequestCacheKey.MemberAround, RouteRequestCache.ShortCacheValidity), null, false), true)
        {
            // Flags this page type to be reloaded, and sets up the report title and translated
            // title through _Constructor.
            PropertyStorage.SetShouldReloadPage(GetType());
            _Constructor();
            AutoUpdateFrequency = new TimeSpan(0, 3, 0);

            // Without the filter flag the toolbar is left as the base page set it; with it, the
            // toolbar is replaced by a single filter item whose icon follows dark mode.
            if (!filter)
            {
                return;
            }

            ToolbarItems.Clear();
            ToolbarItems.Add(
                new ToolbarItem(
                    Translation.T("Filtras"),
                    PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png",
                    async () =>
                    {
                        Reports.Click(GetType(), "Filtras");
                        await Navigation.PushAsync(new UnseenFilterPage());
                    }));
        }

        /// <summary>
        /// The nav argument is not used; this overload also leaves out the reload flag, the
        /// auto-update interval and the filter item.
        /// </summary>
        public UnseenPage(RouterNavigation? nav)
            : base(new RouteRequest("members/unseen", null, new RouteRequestCache(RouterRequestCacheKey.MemberAround, RouteRequestCache.ShortCacheValidity)))
        {
            _Constructor();
        }

        protected override void PaginatorCallback(MemberListPaginator? data, ContentCallbackType type = ContentCallbackType.Default)
        {
            // The base class handles the data first; marking as seen only happens for a non-null,
            // non-empty list.
            base.PaginatorCallback(data, type);

            if (data?.List == null)
            {
                return;
            }

            if (!data.List.Any())
            {
                return;
            }

            // The IDs are copied out before the deferred call, so the request sends exactly the
            // members in this batch.
            var ids = data.List.Select(x => x.Id).ToList();

            // ReSharper disable once AsyncVoidLambda
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                // While offline the seen-marking is skipped, and nothing retries it later.
                if (!Connectivity.IsConnected)
                {
                    return;
                }

                await MemberModel.MarkMembersAsSeen(ids);
            });
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Nariai - neperžiūrėti");
            Title = Translation.T("Sąrašas");
        }
    }
}
