/*
 * Shows a web game at game/uzgavenes behind Router.Authorized for Auth.Ident, titled with the
 * translated PageTitle; construction reports the page, and each appearance that passes the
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
    class UzgavenesGamePage : WebPage
    {
        static readonly string PageTitle = "Užgavėnių burtai";

        public const string RouterRequestPath = "game/uzgavenes";

        public UzgavenesGamePage(RouterNavigation nav = null)
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public UzgavenesGamePage()
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, null, null, null, false)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        void _Constructor()
        {
            // Here the report title is the same text as PageTitle.
            Common.Helpers.Reports.Page(GetType(), TitleReports = "Užgavėnių burtai");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;

            ReloadNavigationBadges(3000);
        }
    }
}
