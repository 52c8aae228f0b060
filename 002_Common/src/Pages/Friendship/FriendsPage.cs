/*
 * Lists the user's friends as a routed member list cached for a short time. The page is reported
 * each time it appears, and an empty list shows an icon with a notice beneath the usual header.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Members;
using Xamarin.Forms;

namespace Common.Pages.Friendship
{
    internal class FriendsPage : BasePage
    {
        public const string RouterRequestPath = "friendship/friends";

        /// <summary>
        /// ShortCacheValidity is used here, whereas the followed and blocked lists keep
        /// LongCacheValidity.
        /// </summary>
        public FriendsPage() : base(new RouteRequest(RouterRequestPath, cache: new RouteRequestCache(RouterRequestCacheKey.FriendshipFriend, RouteRequestCache.ShortCacheValidity)))
        {
            // AutomationId lets UI automation find this page independently of the translated
            // title.
            AutomationId = "FriendsPage";
            Title = Translation.T("Draugai");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys - Draugai");
        }

        protected override string FilterPrefix() => "Default";

        protected override View EmptyView() => NoticeImageView(
            image: PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
            text: Translation.T("Dar nesi susidraugavęs su nė vienu klubo nariu."),
            prepend: this.Prepend()
        );
    }
}
