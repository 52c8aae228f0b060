/*
 * Builds the Fortūna page. Its route URL is wrapped by Router.Authorized with the current
 * Auth.Ident, its title is translated, and either constructor then records a page report.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Fortuna
{
    internal class MainPage : WebPage
    {
        public const string RouterRequestPath = "fortuna/index";
        private static readonly string PageTitle = "Fortūna";

        /// <summary>
        /// The parameterless constructor passes an extra true (secured) in the RouteRequest.
        /// </summary>
        public MainPage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Translation.T(PageTitle))
        {
            this._Constructor();
        }

        /// <summary>
        /// A bare new MainPage() binds here, because C# prefers the overload that needs no default
        /// arguments; the navigation overload runs only when an argument is given.
        /// </summary>
        public MainPage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, null, null, null, true))), Translation.T(PageTitle))
        {
            this._Constructor();
        }

        private void _Constructor()
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Fortūna");
        }
    }
}
