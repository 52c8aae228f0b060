/*
 * Shows the user's important newsfeed entries as an authorized web page from the "newsfeed/my"
 * path or from a navigation request. Each constructor differs only in how it builds the URL. Each
 * one then calls _Constructor, which reports the view and sets the translated title. On appearing,
 * the page reloads the navigation badges once the navigation check passes.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Newsfeed
{
    internal class ImportantPage : WebPage
    {
        /// <summary>
        /// The raw value is the translation key for the title, both in the base call and in
        /// _Constructor.
        /// </summary>
        private static readonly string PageTitle = "Svarbūs";

        #region Constructor

        public const string RouterRequestPath = "newsfeed/my";

        /// <summary>
        /// Builds the URL from the navigation request, not from RouterRequestPath.
        /// </summary>
        public ImportantPage(RouterNavigation nav = null) : base(
            Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))),
            Translation.T(PageTitle), null, true, false
        )
        {
            _Constructor();
        }

        public ImportantPage() : base(
            Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, null, null, null, true))),
            Translation.T(PageTitle), null, true, false
        )
        {
            _Constructor();
        }

        public ImportantPage(RouteParams routeParams) : base(
            Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, routeParams, null, null, true))),
            Translation.T(PageTitle), null, true, false
        )
        {
            _Constructor();
        }

        #endregion

        #region Page

        /// <summary>
        /// Shared by all three constructors and sets the translated title after the base call.
        /// </summary>
        private void _Constructor()
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Srautas - svarbūs");

            Title = Translation.T(PageTitle);
        }

        #endregion

        /// <summary>
        /// Stops before the badge reload when ValidatesOnAppearing rejects this page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!Helpers.NavigationHelper.ValidatesOnAppearing(Navigation, this))
            {
                return;
            }

            ReloadNavigationBadges(3000);
        }
    }
}
