/*
 * Shows the Love game as an authorized web page whose URL is built from a RouteRequest by
 * Router.Url and Router.Authorized; appearance reloads badges only after navigation validation
 * passes.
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
    internal class LoveGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "game/love";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Meilės burtai";

        #endregion

        #region Constructors

        public LoveGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        /// <summary>
        /// A call with no arguments lands here rather than on the nav overload; this request passes
        /// extra arguments, ending in true, that the nav-based request does not set.
        /// </summary>
        public LoveGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("game/love", null, null, null, true))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            // The report title is the untranslated string, also stored in TitleReports.
            Reports.Page(GetType(), TitleReports = "Meilės burtai");
        }

        #endregion

        #region Overrided methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
                return;

            ReloadNavigationBadges(3000);
        }

        #endregion
    }
}
