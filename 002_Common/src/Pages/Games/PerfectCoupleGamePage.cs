/*
 * Hosts the PerfectCouple game in a WebPage at an authorized URL built from a RouteRequest; the
 * title is translated, the page view is reported on construction, and badges reload on appearance
 * after navigation validation.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Locale = Common.Models.Locale;

namespace Common.Pages.Games
{
    internal class PerfectCoupleGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "perfectcouplegame/index";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Išrink porą";

        #endregion

        #region Constructors

        public PerfectCoupleGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        /// <summary>
        /// Chosen for calls with no arguments; its request uses the perfectcouplegame/index path
        /// with extra arguments ending in true, which the nav overload does not pass.
        /// </summary>
        public PerfectCoupleGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("perfectcouplegame/index", null, null, null, true))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Išrink porą");
        }

        #endregion

        #region Overrided methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Validation runs after base.OnAppearing, and failing it returns before badges reload.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
                return;

            ReloadNavigationBadges(3000);
        }

        #endregion
    }
}
