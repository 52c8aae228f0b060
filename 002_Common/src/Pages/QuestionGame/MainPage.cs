/*
 * Question-game screens: three web list pages and the tabbed MainPage that holds them. The list
 * pages differ in route, tab title and ListPageType. The type decides which loaded URLs refresh
 * the app badges. MainPage builds two GamePage tabs, three list tabs, and the YouWant and Help
 * pages. It keeps tab badges in step with BadgeStorage and copies a filter change in one game tab
 * to the other.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
  internal class UncoveredListPage : ListPage
  {
    public UncoveredListPage(MainPage parent) : base(parent, "Atidengtos", "questiongameplus/opened", Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("questiongameplus/opened"))), ListPageType.Votes)
    {
    }
  }

  internal class CoveredListPage : ListPage
  {
    public const string RouterRequestPath = "questiongameplus/closed";

    /// <summary>
    /// The navigation argument is ignored; this builds the same page as the parameterless
    /// constructor.
    /// </summary>
    public CoveredListPage(RouterNavigation nav = null) : this() { }

    public CoveredListPage() : base("", "", "") { }

    public CoveredListPage(MainPage parent) : base(parent, "Neatidengtos", RouterRequestPath, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath))), ListPageType.CoveredVotes)
    {
    }
  }

  internal class MutualListPage : ListPage
  {
    /// <summary>
    /// The route adds type 1 to the mutual-wishes request.
    /// </summary>
    public MutualListPage(MainPage parent) : base(parent, "Abipusis", "questiongameplus/bothwants", Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("questiongameplus/bothwants", new RouteParams().Set("type", 1)))), ListPageType.MutualVotes)
    {
    }
  }


  internal class ListPage : BasePage, ITabbedChildPage
  {
    /// <summary>
    /// Only CoveredVotes and MutualVotes trigger a badge refresh in the PageLoaded handler; Votes
    /// never does.
    /// </summary>
    public enum ListPageType { Votes, CoveredVotes, MutualVotes }
    public ListPageType PageType { get; set; }

    /// <summary>
    /// This constructor leaves PageType at its default, Votes.
    /// </summary>
    public ListPage(string pageTitle, string path, string url) : base(path, url, Translation.T(pageTitle))
    {
      _Constructor(pageTitle);
    }

    protected ListPage(MainPage parent, string pageTitle, string path, string url, ListPageType pageType) : base(parent, path, url, Translation.T(pageTitle))
    {
      PageType = pageType;
      _Constructor(pageTitle);
    }

    /// <summary>
    /// Runs base.OnAppearing directly and then the navigation check. It reloads only a page that
    /// has already loaded, and then refreshes badges.
    /// </summary>
    public void OnTabbedChildAppearing()
    {
      base.OnAppearing();

      if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
      {
        return;
      }

      if (IsLoaded)
      {
        Reload();
      }

      ReloadNavigationBadges(3000);
    }

    private void _Constructor(string pageTitle)
    {
      Reports.Page(GetType(), TitleReports = "Ar norėtum susitikti?");
      Title = Translation.T(pageTitle);

      PageLoaded += (url) =>
      {
        // For example, the covered page loading a URL that contains ClosedUrl updates badges for
        // all scopes; the same URL on a Votes page does nothing.
        if ((PageType == ListPageType.CoveredVotes && url.Contains(ClosedUrl)) || (PageType == ListPageType.MutualVotes && url.Contains(MutualWishesUrl)))
        {
          ExtendedMainThread.BeginInvokeOnMainThread(async () =>
          {
            await InstallationModel.UpdateBadges(true, BadgeScope.All);
          });
        }
      };
    }
  }


  public class MainPage : BaseTopTabbedPage
  {
    private readonly string _pageTitle = Translation.T("Ar norėtum susitikti?");
    /// <summary>
    /// Tab pages kept as fields so _UpdateBadges and _GameFilterUpdated can reach them after
    /// construction.
    /// </summary>
    public GamePage QuestionGameTabItem = null;
    public GamePage AroundMeGameTabItem = null;
    public Page ClosedTabItem = null;
    public Page OpenedTabItem = null;
    public Page MutualTabItem = null;

    public MainPage(RouterNavigation nav = null)
    {
      _Constructor();
    }

    public MainPage() : base()
    {
      _Constructor();
    }

    private void _Constructor()
    {
      Reports.Page(GetType(), TitleReports = _pageTitle);
      
      AutomationId = "MainPage";
      Title = _pageTitle;
      // Both game tabs report filter changes to the same handler, which tells them apart by
      // GameType.
      QuestionGameTabItem = new GamePage(DataModels.QuestionGameType.Main);
      QuestionGameTabItem.FilterUpdated += _GameFilterUpdated;

      AroundMeGameTabItem = new GamePage(DataModels.QuestionGameType.AroundMe);
      AroundMeGameTabItem.FilterUpdated += _GameFilterUpdated;

      // The list tabs come from BasePage factories with this page as parent.
      ClosedTabItem = BasePage.CoveredVotesTabItem(this);
      OpenedTabItem = BasePage.VotesTabItem(this);
      MutualTabItem = BasePage.MutualVotesTabItem(this);

      // The badge store holds the page weakly, so a page that is dropped is not kept.
      BadgeStorage.Instance.SubscribeWhileAlive(this, (page, badges) =>
      {
        page._UpdateBadges();
      });
      // Sets badges at once instead of waiting for the first store notification.
      _UpdateBadges();

      // Tab order: the two games, covered, opened, mutual, YouWant, help.
      Children.Add(QuestionGameTabItem);
      Children.Add(AroundMeGameTabItem);
      Children.Add(ClosedTabItem);
      Children.Add(OpenedTabItem);
      Children.Add(MutualTabItem);
      Children.Add(new YouWantPage());
      Children.Add(new HelpPage());
    }

    /// <summary>
    /// The covered tab shows the new-items count when it is not zero, coloured red or grey by its
    /// notification type. Otherwise it shows the total with no colour. For example, new 0 and total
    /// 5 shows 5 with no colour, and new 2 shows 2 in colour. The mutual tab always shows its own
    /// count and colour.
    /// </summary>
    private void _UpdateBadges()
    {
      var badgeCoveredNew = BadgeStorage.Instance.Value(BadgeType.QuestionGameNew);
      var badgeCovered = BadgeStorage.Instance.Value(BadgeType.QuestionGame);
      var badgeMutual = BadgeStorage.Instance.Value(BadgeType.QuestionGameMutual);

      // The check is made on the value's text form.
      if (badgeCoveredNew.Value.ToString() == "0")
      {
        BadgeStorage.Instance.Set(ClosedTabItem, badgeCovered.Value.ToString(), null);
      }
      else
      {
        BadgeStorage.Instance.Set(ClosedTabItem, badgeCoveredNew.Value.ToString(), badgeCoveredNew.NotificationType == NotificationType.Red ? ColorPalette.Red.Background : ColorPalette.Grey.Background);
      }

      BadgeStorage.Instance.Set(MutualTabItem, badgeMutual.Value.ToString(), badgeMutual.NotificationType == NotificationType.Red ? ColorPalette.Red.Background : ColorPalette.Grey.Background);
    }

    /// <summary>
    /// Copies one game tab's age range to the other game. For example, Main set to 20–30 reloads
    /// AroundMe with 20–30 if it is loaded. The AroundMe filter is saved as 20–30 either way.
    /// </summary>
    private async void _GameFilterUpdated(GamePage sender, DataModels.FromTo filter)
    {
      if (sender.GameType == DataModels.QuestionGameType.Main)
      {
        if (AroundMeGameTabItem.IsLoaded)
        {
          await AroundMeGameTabItem.Reload(filter.From, filter.To);
        }

        await QuestionGameModel.UpdateFilter(DataModels.QuestionGameType.AroundMe, filter.From, filter.To);
      }

      if (sender.GameType == DataModels.QuestionGameType.AroundMe)
      {
        if (QuestionGameTabItem.IsLoaded)
        {
          await QuestionGameTabItem.Reload(filter.From, filter.To);
        }

        await QuestionGameModel.UpdateFilter(DataModels.QuestionGameType.Main, filter.From, filter.To);
      }
    }
  }
}
