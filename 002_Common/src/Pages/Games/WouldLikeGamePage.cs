/*
 * Shows a web game at wouldlikegame/index, built like the other game pages: an authorized route
 * for Auth.Ident plus the translated title passed to WebPage. It has no OnAppearing override, so
 * navigation badges are reloaded once per construction instead of on each appearance.
 */
using Xamarin.Forms;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Plugin.Media;
using Newtonsoft.Json;
using MR.Gestures;
using Xamarin.Essentials;

namespace Common.Pages.Games
{
    class WouldLikeGamePage : WebPage
    {
        static readonly string PageTitle = "Merginų norai";

        public const string RouterRequestPath = "wouldlikegame/index";

        public WouldLikeGamePage(RouterNavigation nav = null)
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public WouldLikeGamePage()
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        /// <summary>
        /// A plain int argument lands here as ads_id via Router.Url; only a long argument reaches
        /// the id overloads, which use Router.Service.
        /// </summary>
        public WouldLikeGamePage(int adsId = 0)
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, new RouteParams().Set("ads_id", adsId))), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public WouldLikeGamePage(long id)
            : base(Router.Authorized(Auth.Ident, Router.Service(new RouteRequest(RouterRequestPath, new RouteParams().Set("id", id))), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        /// <summary>
        /// With a single long argument the (long id) overload wins, so ads_id is sent only when
        /// passed explicitly here.
        /// </summary>
        public WouldLikeGamePage(long id, int adsId = 0)
            : base(Router.Authorized(Auth.Ident, Router.Service(new RouteRequest(RouterRequestPath, new RouteParams().Set("id", id).Set("ads_id", adsId))), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        void _Constructor()
        {
            // The report title stored and sent here differs from PageTitle.
            Common.Helpers.Reports.Page(GetType(), TitleReports = "Palepink");
            // Runs after the report, and only at construction.
            ReloadNavigationBadges(3000);
        }
    }
}
