/*
 * Lists online friends and marked members as a routed member list cached for a short time. It is
 * the tab the friendship container registers for badges, reports itself on each appearance, and
 * shows an icon and notice when nobody is online.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Members;
using Xamarin.Forms;

namespace Common.Pages.Friendship
{
    internal class OnlinePage : BasePage
    {
        public const string RouterRequestPath = "friendship/online";

        /// <summary>
        /// This list has ShortCacheValidity, like the friends list, while the followed and blocked
        /// lists use LongCacheValidity.
        /// </summary>
        public OnlinePage() : base(new RouteRequest(RouterRequestPath, cache: new RouteRequestCache(RouterRequestCacheKey.FriendshipOnline, RouteRequestCache.ShortCacheValidity)))
        {
            Title = Translation.T("Prisijungę");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys - prisijungę");
        }

        protected override string FilterPrefix() => "Default";

        protected override View EmptyView() => NoticeImageView(
            image: PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
            text: Translation.T("Šiuo metu nėra prisijungusių draugų ir pažymėtų narių."),
            prepend: this.Prepend()
        );
    }
}
