/*
 * Wraps the Helloween game route in a WebPage: a RouteRequest becomes a URL via Router.Url, that
 * URL is passed with Auth.Ident to Router.Authorized, and the translated title goes to the base.
 * Appearance reloads navigation badges after validation.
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
    internal class HelloweenGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "game/helloween";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Helovino burtai";

        #endregion

        #region Constructors

        /// <summary>
        /// Takes a RouterNavigation for the route; a call with no arguments binds to the
        /// parameterless constructor instead, so this one runs only when an argument is given.
        /// </summary>
        public HelloweenGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        public HelloweenGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("game/helloween"))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Helovino burtai");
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
