/*
 * Shows the Quiz game in a WebPage: a RouteRequest is turned into a URL by Router.Url, passed with
 * Auth.Ident to Router.Authorized and loaded with a translated title. The untranslated title is
 * reported once per construction, and badges reload on appearance.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Locale = Common.Models.Locale;

namespace Common.Pages.Games
{
    internal class QuizGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "quizgame/index";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Protų mūšiai";

        #endregion

        #region Constructors

        public QuizGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        /// <summary>
        /// Calls with no arguments bind here, using the same path literal as RouterRequestPath.
        /// </summary>
        public QuizGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("quizgame/index"))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Protų mūšiai");
        }

        #endregion

        #region Overrided methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A failed validation stops here, before badges reload.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
                return;

            ReloadNavigationBadges(3000);
        }

        #endregion
    }
}
