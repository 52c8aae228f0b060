/*
 * Web page that hosts the question game. Its URLs are built from routes and authorized with
 * Auth.Ident. The constructors differ only in the start URL: navigation data, a parent tab page,
 * or a game id. Later appearances reload the base game URL. A toolbar button opens the filter URL.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
  internal class GameWebPage : BasePage
  {
    public const string RouterRequestPath = "questiongameplus/index";
    private const string FilterRequestPath = "questiongameplus/filter";
    private static readonly string PageTitle = "Žaidimas";

    private bool _loaded = false;

    /// <summary>
    /// With no navigation given, a default navigation to the game route is used.
    /// </summary>
    public GameWebPage(RouterNavigation nav = null) : base(RouterRequestPath, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav ?? new RouterNavigation(RouterRequestPath)))), Translation.T(PageTitle))
    {
      _Constructor();
    }

    public GameWebPage(MainPage parent) : base(parent, RouterRequestPath, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath))), Translation.T(PageTitle))
    {
      _Constructor();
    }

    public GameWebPage(long id) : base(RouterRequestPath, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, new RouteParams().Set("id", id)))), Translation.T(PageTitle))
    {
      _Constructor();
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();

      // Nothing below runs when the navigation check rejects this appearance.
      if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) { return; }

      // The first appearance only sets _loaded to true and keeps the constructor's URL. Each later
      // appearance reaches the reload below.
      if (!_loaded)
      {
        _loaded = !_loaded;
        return;
      }

      ReloadNavigationBadges(3000);
      // This reload uses the plain route, so a page opened by id or by navigation returns to the
      // default game URL.
      OpenUrl(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath))));
    }

    private void _Constructor()
    {
      Reports.Page(GetType(), TitleReports = "Ar norėtum susitikti?");
      Title = Translation.T(PageTitle);
      ToolbarItems.Clear();
      // The icon matches dark mode as it is at construction; a later mode change does not update
      // it.
      ToolbarItems.Add(new ToolbarItem(Translation.T("Meniu"), PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", () =>
      {
        Reports.Click(GetType(), "Meniu");

        ExtendedMainThread.BeginInvokeOnMainThread(() =>
        {
          OpenUrl(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(FilterRequestPath))));
        });
      }, ToolbarItemOrder.Primary));
    }
  }
}
