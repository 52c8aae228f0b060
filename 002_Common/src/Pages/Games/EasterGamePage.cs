/*
 * Shows the Easter game as an authorized web page built from a route URL and reports the page view
 * once per construction. On each appearance it runs the base handler, validates navigation and
 * then reloads navigation badges.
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
    internal class EasterGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "game/easter";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Velykų burtai";

        #endregion

        #region Constructors

        public EasterGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        public EasterGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("game/easter"))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            // The assignment sets TitleReports and passes that same untranslated string to
            // Reports.Page, while the visible title is the translated one given to the base.
            Reports.Page(GetType(), TitleReports = "Velykų burtai");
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
