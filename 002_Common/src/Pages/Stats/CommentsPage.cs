/*
 * Shows the comments list page, reachable through router navigation or by route path. Both
 * constructors share one request cache and the same setup. Tapping an item's title opens one of
 * two detail pages, chosen by subtype. Each time the page appears, it reloads navigation badges
 * once a navigation check passes.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Gallery;
using Common.Pages.Members;
using Xamarin.Forms;

namespace Common.Pages.Stats
{
    public class CommentsPage : BasePage
    {
        public const string RouterRequestPath = "comments/index";

        /// <summary>
        /// Static, so every instance uses one cache, keyed by RouterRequestCacheKey.Comment.
        /// </summary>
        private static readonly RouteRequestCache RequestCache = new RouteRequestCache(RouterRequestCacheKey.Comment);

        public CommentsPage(RouterNavigation nav = null) : base(new RouteRequest(nav, RequestCache))
        {
            _Constructor();
        }

        /// <summary>
        /// A call with no arguments binds to this constructor rather than the optional-argument
        /// one, so the request is built from RouterRequestPath.
        /// </summary>
        public CommentsPage() : base(new RouteRequest(RouterRequestPath, cache: RequestCache))
        {
            _Constructor();
        }

        protected override async Task ItemTitleTappedCallback(MemberListItem data)
        {
            // Taps are ignored unless SubId and SubType are both set.
            if (data == null || data.SubId == null || data.SubType == null)
            {
                return;
            }

            // SubType 1 opens ItemPage and 2 opens the newsfeed web item page; any other value
            // does nothing.
            switch (data.SubType)
            {
                case 1:
                    await Navigation.PushAsync(new ItemPage(data.SubId.Value, Title));
                    break;

                case 2:
                    await Navigation.PushAsync(new Newsfeed.ItemWebPage(data.SubId.Value, Title));
                    break;
            }
        }

        protected override View EmptyView()
        {
            return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large_white.png" : "ico_unknown_large.png", Translation.T("Komentarų nėra."), null, Prepend());
        }

        private void _Constructor()
        {
            // The assignment expression sets TitleReports and passes the same text to
            // Reports.Page.
            Reports.Page(GetType(), TitleReports = "Komentarų sąrašas");

            Title = Translation.T("Komentarai");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When the navigation check fails, the method returns before the badge reload.
            if (NavigationHelper.ValidatesOnAppearing(Navigation, this) == false)
            {
                return;
            }

            ReloadNavigationBadges(3000);
        }
    }
}
