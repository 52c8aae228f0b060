/*
 * Shows a game as a web page: every constructor builds a route either from a given navigation or
 * from the fixed path plus optional parameters, wraps it with Router.Authorized for Auth.Ident,
 * and hands it to WebPage with the translated title. Each constructor then reports the page, and
 * each valid appearance refreshes navigation badges.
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
    class TaggingGamePage : WebPage
    {
        static readonly string PageTitle = "Būk mano...";

        public const string RouterRequestPath = "beminegame/index";

        public TaggingGamePage(RouterNavigation nav = null)
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public TaggingGamePage()
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath)), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        /// <summary>
        /// A plain int argument such as 5 binds here rather than to a long id overload, so it is
        /// sent as ads_id through Router.Url; pass 5L to reach the id overloads.
        /// </summary>
        public TaggingGamePage(int adsId = 0)
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, new RouteParams().Set("ads_id", adsId))), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        /// <summary>
        /// Id-based routes go through Router.Service instead of Router.Url.
        /// </summary>
        public TaggingGamePage(long id)
            : base(Router.Authorized(Auth.Ident, Router.Service(new RouteRequest(RouterRequestPath, new RouteParams().Set("id", id))), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public TaggingGamePage(long id, int adsId = 0)
            : base(Router.Authorized(Auth.Ident, Router.Service(new RouteRequest(RouterRequestPath, new RouteParams().Set("id", id).Set("ads_id", adsId))), true), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        void _Constructor()
        {
            // The assignment both stores the report title on the page and passes it to
            // Reports.Page; it differs from PageTitle.
            Common.Helpers.Reports.Page(GetType(), TitleReports = "Noriu pavadinti");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // base.OnAppearing always runs, but badges are reloaded only when this navigation
            // check passes.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;

            ReloadNavigationBadges(3000);
        }
    }
}
