/*
 * Opens the unseen-members game as a web page whose URL is built from a route and passed through
 * Router.Authorized with Auth.Ident. The route comes from a navigation object, from Router.Filter
 * with the Member prefix, or from that filter plus a member id. Each constructor then logs the
 * page and sets the translated title.
 */
using Common.Pages;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms.Xaml;
using Common.Models.Route;

namespace Common.Pages.Members {
  internal class UnseenGamePage : WebPage {
    public const string RouterRequestPath = "members/unseengame";
    private static readonly string PageTitle = "Žaidimas";

    public UnseenGamePage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav))), Translation.T(PageTitle), null, true, false) {
      _Constructor();
    }

    public UnseenGamePage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("members/unseengame", Router.Filter("Member", new RouteParams()), null, null, true))), Translation.T(PageTitle), null, true, false) {
      _Constructor();
    }

    /// <summary>
    /// The id is placed in the parameters before they go through Router.Filter.
    /// </summary>
    public UnseenGamePage(long id) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("members/unseengame", Router.Filter("Member", new RouteParams().Set("id", id, true)), null, null, true))), Translation.T(PageTitle), null, true, false) {
      _Constructor();
    }

    private void _Constructor() {
      Reports.Page(GetType(), TitleReports = "Neperžiūrėti nariai - Žaidimas");
      Title = Translation.T(PageTitle);
    }
  }
}
