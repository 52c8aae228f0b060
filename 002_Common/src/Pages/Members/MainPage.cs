/*
 * Hosts the members section as top tabs holding seven list pages, with a toolbar filter button
 * that opens the filter page matching the selected tab. The constructor builds the tabs and starts
 * on the unseen tab. Reload later picks the tab from the badge counts.
 */
using System;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models;
using Common.Helpers;
using Common.DataModels;
using Common.Models.Views;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;
using Plugin.InAppBilling;
using Xamarin.Forms.Internals;
using Common.Models.Service;
using Common.Models.Route;
using Common.Models;
using Common.Helpers;
using Common.DataModels;
using Common.Models.Views;

namespace Common.Pages.Members {
  public class MainPage : BaseTopTabbedPage {
    public MainPage(RouterNavigation nav = null) {
      _Constructor();
    }

    public MainPage() {
      _Constructor();
    }

    public Type PreferredPage { get; set; }

    /// <summary>
    /// Both constructors call this without arguments, so the newest tab is built with
    /// fromSubscriptionPage false.
    /// </summary>
    private void _Constructor(bool fromSubscriptionPage = false) {
      Reports.Page(GetType(), TitleReports = "Nariai");
      AutomationId = "MainPage";
      Title = Translation.T("Klubo nariai");

      // Cleared before adding, so the toolbar holds only this filter button.
      ToolbarItems.Clear();
      // The icon variant follows dark mode at build time. The handler pushes AroundFilterPage for
      // the around tab, BirthdayFilterPage for the birthday tab, and otherwise FilterPage given
      // this tabbed page.
      ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"), PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", async () => {
        Reports.Click(GetType(), "Filtras");
        if (CurrentPage is AroundPage) {
          await Navigation.PushAsync(new AroundFilterPage());
          return;
        }
        if (CurrentPage is BirthdayPage) {
          await Navigation.PushAsync(new BirthdayFilterPage());
          return;
        }
        await Navigation.PushAsync(new FilterPage(this));
        return;
      }));

      Children.Add(new AllPage() { Title = Translation.T("Visi") });
      Children.Add(new OnlinePage() { Title = Translation.T("Prisijungę") });
      Children.Add(new UnseenPage() { Title = Translation.T("Neperžiūrėti") });
      Children.Add(new AroundPage() { Title = Translation.T("Aplink mane") });
      Children.Add(new NewestPage(fromSubscriptionPage) { Title = Translation.T("Naujausi") });
      Children.Add(new PopularPage() { Title = Translation.T("Populiariausi") });
      Children.Add(new BirthdayPage() { Title = Translation.T("Gimtadieniai") });

      // UnseenPage is among the children added above, so the lookup finds it and the unseen tab is
      // selected first.
      CurrentPage = Children.FirstOrDefault(x => x.GetType() == typeof(UnseenPage));
    }

    protected override void OnAppearing() {
      base.OnAppearing();
      NavigationHelper.ValidatesOnAppearing(Navigation, this);
    }

    /// <summary>
    /// Reads the unseen and online counts from badge storage, leaving 0 when a badge is absent. A
    /// count of 8 or more selects that tab, and unseen is checked before online. For example,
    /// unseen 3 with online 10 selects OnlinePage, and both below 8 fall back to AllPage.
    /// </summary>
    public override void Reload() {
      var unseenNotification = 0;
      var onlineNotification = 0;
      foreach (var v in BadgeStorage.Instance.Badges) {
        if (v.Key == BadgeType.UnseenMembers) {
          unseenNotification = v.Value.IntValue.Value;
        }

        if (v.Key == BadgeType.OnlineMembers) {
          onlineNotification = v.Value.IntValue.Value;
        }
      }

      if (unseenNotification >= 8) {
        CurrentPage = Children.FirstOrDefault(x => x.GetType() == typeof(UnseenPage));
        return;
      }

      if (onlineNotification >= 8) {
        CurrentPage = Children.FirstOrDefault(x => x.GetType() == typeof(OnlinePage));
        return;
      }

      CurrentPage = Children.FirstOrDefault(x => x.GetType() == typeof(AllPage));
    }
  }
}
