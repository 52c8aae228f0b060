/*
 * Hosts the web content at "membertests/index" in a WebPage, with the URL wrapped by
 * Router.Authorized for Auth.Ident and the translated PageTitle as its title.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.MemberTests
{
    class AffinityPage : WebPage
    {
        public const string RouterRequestPath = "membertests/index";

        /// <summary>
        /// Takes the route from the given navigation instead of RouterRequestPath.
        /// </summary>
        public AffinityPage(RouterNavigation nav = null) 
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav, null))), Translation.T(PageTitle), null, true) { }

        static readonly string PageTitle = "Suderinamumas";

        public AffinityPage()
            : base(Router.Authorized(Auth.Ident, Router.Url(
                new RouteRequest(RouterRequestPath, null, null, null, true))), Translation.T(PageTitle), null, true) { }
    }
}
