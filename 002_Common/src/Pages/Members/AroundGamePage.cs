/*
 * Hosts the around-me game as an authorized WebPage on "around/game". Its constructors take the
 * route from a navigation, from the fixed path with empty "Around" filter params, or from that
 * path with an "id" param added. All three then run _Constructor, which reports the page view and
 * sets the translated title.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Helpers;
using Common.Models.Route;

namespace Common.Pages.Members
{
    class AroundGamePage : WebPage
    {
        public const string RouterRequestPath = "around/game";

        public AroundGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav, null))), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        public AroundGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, Router.Filter("Around", new RouteParams()), null, null, true))), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        /// <summary>
        /// For example, id 7 makes the "Around" filter params carry "id" set to 7.
        /// </summary>
        public AroundGamePage(long id) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, Router.Filter("Around", new RouteParams().Set("id", id)), null, null, true))), Translation.T(PageTitle), null, true)
        {
            _Constructor();
        }

        void _Constructor()
        {
            Reports.Page(this.GetType(), TitleReports = "Aplink mane - Žaidimas");
            Title = Translation.T(PageTitle);
        }

        static readonly string PageTitle = "Žaidimas";
    }
}
