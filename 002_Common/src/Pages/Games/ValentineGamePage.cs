/*
 * Shows a web game at game/valentine through an authorized route for Auth.Ident with the
 * translated PageTitle; constructing it reports the page, and every appearance that passes the
 * navigation check reloads navigation badges.
 */
using Xamarin.Forms;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Plugin.Media;
using Newtonsoft.Json;
using MR.Gestures;
using Xamarin.Essentials;
using Common.Helpers;

namespace Common.Pages.Games
{
    class ValentineGamePage : WebPage
    {
        static readonly string PageTitle = "Valentino burtai";

        public const string RouterRequestPath = "game/valentine";

        public ValentineGamePage(RouterNavigation nav = null)
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public ValentineGamePage()
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, null, null, null, false)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        void _Constructor()
        {
            // The report title matches PageTitle and is stored on the page as well.
            Common.Helpers.Reports.Page(GetType(), TitleReports = "Valentino burtai");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;

            ReloadNavigationBadges(3000);
        }
    }
}
