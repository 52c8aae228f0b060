/*
 * Web page that shows the user's own meeting wishes, authorized for the current user. It reports
 * under the shared game report title.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
  internal class YouWantPage : WebPage
  {
    public const string RouterRequestPath = "questiongameplus/youwant";
    private static readonly string PageTitle = "Tu nori susitikti";

    public YouWantPage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, new RouteParams()))), Translation.T(PageTitle))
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
