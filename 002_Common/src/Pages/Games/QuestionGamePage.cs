/*
 * Hosts the question game as an authorized web page and replaces its toolbar with a single menu
 * item that calls into the page's script. Constructors differ only in the route: a
 * RouterNavigation, the plain questiongameplus/index path, or that path with an id; all share
 * _Constructor.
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
    internal class QuestionGamePage : WebPage
    {
        #region Constants

        public const string RouterRequestPath = "questiongameplus/index";
        public const string RouterRequestPathGuest = "questiongame/index";

        #endregion

        #region Variables

        private static readonly string PageTitle = "Ar norėtum susitikti?";

        #endregion

        #region Constructors

        public QuestionGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        public QuestionGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("questiongameplus/index"))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        /// <summary>
        /// Same path as the parameterless constructor, with the given id set as the route's id
        /// parameter.
        /// </summary>
        public QuestionGamePage(long id) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("questiongameplus/index", new RouteParams().Set("id", id, true)))), Locale.Translation.T(PageTitle), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Ar norėtum susitikti?");
            Title = Locale.Translation.T(PageTitle);

            // Clearing first leaves the menu item as the only toolbar entry, whatever the base
            // page added before.
            ToolbarItems.Clear();
            // The icon is picked once here from the dark-mode setting, so switching modes later
            // does not change it.
            ToolbarItems.Add(new ToolbarItem(Locale.Translation.T("Meniu"), PropertyStorage.IsDarkModeEnabled ? "ico_settings_toolbar_white.png" : "ico_settings_toolbar.png", () =>
            {
                Reports.Click(GetType(), "Meniu");
                // The typeof check keeps the call from failing when the loaded page defines no
                // window.appnav function.
                Javascript("if (typeof window.appnav == 'function') window.appnav();");
            }, ToolbarItemOrder.Default));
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
