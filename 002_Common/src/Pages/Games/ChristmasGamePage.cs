/*
 * Opens the Christmas game as a web page: each constructor builds a RouteRequest, turns it into a
 * URL with Router.Url and wraps that with Router.Authorized before the WebPage base receives it.
 * Navigation badges reload on appearance only after navigation validation passes.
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
    internal class ChristmasGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "game/christmas";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Kalėdų burtai";

        #endregion

        #region Constructors

        /// <summary>
        /// A bare new ChristmasGamePage() binds to the parameterless overload, so this one runs
        /// only when an argument, even null, is passed.
        /// </summary>
        public ChristmasGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        public ChristmasGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("game/christmas"))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Kalėdų burtai");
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
