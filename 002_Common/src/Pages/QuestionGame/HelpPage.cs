/*
 * Web page that shows the game's help URL, authorized for the current user. It reports under the
 * shared game report title.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
  internal class HelpPage : WebPage
  {
    public const string RouterRequestPath = "questiongameplus/help";
    private static readonly string PageTitle = "Kaip žaisti?";

    public HelpPage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, new RouteParams()))), Translation.T(PageTitle))
    {
      _Constructor();
    }

    private void _Constructor()
    {
      Reports.Page(GetType(), TitleReports = "Ar norėtum susitikti?");
      Title = Translation.T(PageTitle);
    }
  }
}
