/*
 * Lists the members the user blocks as a cached, routed member list. It reports the page each time
 * it appears rather than once, and shows an icon with a notice when the list is empty.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Members;
using Xamarin.Forms;

namespace Common.Pages.Friendship
{
    internal class BlockedPage : BasePage
    {
        public const string RouterRequestPath = "friendship/blocked";

        public BlockedPage() : base(new RouteRequest(RouterRequestPath, cache: new RouteRequestCache(RouterRequestCacheKey.FriendshipFollowed, RouteRequestCache.LongCacheValidity)))
        {
            Title = Translation.T("Blokuojami");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys - Blokuojami nariai");
        }

        protected override string FilterPrefix() => "Default";

        /// <summary>
        /// The dark-mode flag picks between two icon files, and the prepend view stays above the
        /// notice so the list header remains when nothing is blocked.
        /// </summary>
        protected override View EmptyView() => NoticeImageView(
            PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
            Translation.T("Blokuojamų narių nėra."),
            prepend: this.Prepend()
        );
    }
}
