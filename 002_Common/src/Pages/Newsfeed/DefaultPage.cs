/*
 * Shows the newsfeed's latest entries as an authorized web page, built either from a navigation
 * request or from the "newsfeed/index" path with optional route parameters. Every constructor
 * loads its URL through the base WebPage and then calls _Constructor, which sets the title,
 * reports the view and rebuilds the filter toolbar button. The button opens FilterPage with the
 * current parameters. FilterUpdated rebuilds the button with new parameters and loads the matching
 * URL.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Common.Pages.Newsfeed
{
    internal class DefaultPage : WebPage
    {
        #region Constructor

        /// <summary>
        /// Passed through Translation.T wherever it is displayed; the raw value acts as the
        /// translation key.
        /// </summary>
        private static readonly string PageTitle = "Naujausi";

        /// <summary>
        /// Used both to build the page URL and again by FilterUpdated when it rebuilds the URL.
        /// </summary>
        public const string RouterRequestPath = "newsfeed/index";

        /// <summary>
        /// Takes its URL from the navigation request and passes null parameters to _Constructor, so
        /// the filter page opens with no preset filters.
        /// </summary>
        public DefaultPage(RouterNavigation nav = null) : base(
            Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))),
            Translation.T(PageTitle), null, true, false
        )
        {
            _Constructor(null);
        }

        public DefaultPage() : base(
            Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, null, null, null, true))),
            Translation.T(PageTitle), null, true, false
        )
        {
            _Constructor(null);
        }

        public DefaultPage(RouteParams routeParams) : base(
            Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, routeParams, null, null, true))),
            Translation.T(PageTitle), null, true, false
        )
        {
            _Constructor(routeParams);
        }

        /// <summary>
        /// _Constructor runs first so the toolbar button captures the new parameters; the page then
        /// loads the URL built from those same parameters.
        /// </summary>
        public void FilterUpdated(RouteParams routeParams)
        {
            _Constructor(routeParams);
            OpenUrl(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, routeParams, null, null, true))));
        }

        #endregion

        #region Action

        private void _Constructor(RouteParams routeParams)
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Srautas - naujausi");

            Title = Translation.T(PageTitle);

            // The toolbar is cleared first, so calling this again through FilterUpdated leaves a
            // single filter button.
            ToolbarItems.Clear();
            ToolbarItems.Add(
                new ToolbarItem(Translation.T("Filtras"), PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", () =>
                {
                    Helpers.Reports.Click(GetType(), "Filtras");
                    // Parent as MainPage yields null when the parent is another type; FilterPage
                    // guards with ?. so its close callback then does nothing.
                    ExtendedMainThread.BeginInvokeOnMainThread(() => { Navigation.PushAsync(new FilterPage(Parent as MainPage, routeParams)); });
                })
            );
        }

        #endregion

        /// <summary>
        /// Calls ShouldReloadPage before base.OnAppearing and reloads the navigation badges only
        /// after the navigation check passes.
        /// </summary>
        protected override void OnAppearing()
        {
            ShouldReloadPage();
            base.OnAppearing();

            if (!Helpers.NavigationHelper.ValidatesOnAppearing(Navigation, this))
            {
                return;
            }

            ReloadNavigationBadges(3000);
        }
    }
}
