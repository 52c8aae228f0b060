/*
 * Hosts the Demesys game in a WebPage: the URL comes from a RouteRequest passed through Router.Url
 * and then Router.Authorized, and the title is translated through Locale.Translation.T. Both
 * constructors share _Constructor for the page-view report.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Xamarin.Forms;
using Locale = Common.Models.Locale;

namespace Common.Pages.Games
{
    internal class DemesysGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "game/demesys";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Parodyk dėmesį!";

        #endregion

        #region Constructors

        public DemesysGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        /// <summary>
        /// Builds the route from the same path literal as RouterRequestPath; C# picks this overload
        /// for a call with no arguments.
        /// </summary>
        public DemesysGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("game/demesys"))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Parodyk dėmesį!");
        }

        #endregion

        #region Overrided methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Returning early here skips the badge reload whenever navigation validation fails.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
                return;

            ReloadNavigationBadges(3000);
        }

        #endregion
    }
}
