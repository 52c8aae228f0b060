/*
 * Lists the members the user has marked, as a cached, routed member list. The page is reported on
 * each appearance, and an empty result shows an icon and a notice with the list header kept above
 * it.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Members;
using Xamarin.Forms;

namespace Common.Pages.Friendship
{
    internal class FollowedPage : BasePage
    {
        public const string RouterRequestPath = "friendship/followed";

        /// <summary>
        /// This list uses LongCacheValidity, like the blocked list, while the online and friends
        /// lists use ShortCacheValidity.
        /// </summary>
        public FollowedPage() : base(new RouteRequest(RouterRequestPath, cache: new RouteRequestCache(RouterRequestCacheKey.FriendshipFollowed, RouteRequestCache.LongCacheValidity)))
        {            
            this.Title = Translation.T("Pažymėti");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys - Pažymėti nariai");
        }

        protected override string FilterPrefix() => "Default";

        protected override View EmptyView() => NoticeImageView(
            image: PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
            text: Translation.T("Kol kas nesi pažymėjęs nė vieno klubo nario."),
            prepend: this.Prepend()
        );
    }
}
