/*
 * Top tabbed page for photo competitions with three tabs in fixed order: going, newest and old.
 * Both constructors run the same setup, and the navigation argument is not used.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using System.Diagnostics.CodeAnalysis;

namespace Common.Pages.PhotoCompetition
{
  internal class MainPage : BaseTopTabbedPage
  {
    public MainPage(RouterNavigation nav = null) { _Constructor(); }

    public MainPage() { _Constructor(); }

    private void _Constructor()
    {
      Reports.Page(GetType(), TitleReports = "Fotokonkursai");
      Title = Translation.T("Fotokonkursai");
      
      Children.Add(new GoingPage());
      Children.Add(new NewestPage());
      Children.Add(new OldPage());
    }
  }
}
