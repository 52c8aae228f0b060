/*
 * Lists online members from members/online and builds a header that can switch to the
 * members/onlineonly route or subscribe to the current search. The header shows the filter summary
 * when it is enabled, then at most one notice. A switch offer appears when TotalOnline reaches
 * Limit on the broader route. Otherwise a subscribe offer appears when the paginator has a
 * subscription title and the user is not subscribed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lottie.Forms;
using SkiaSharp;
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models;
using Common.Models.Views;
using Common.Models.Service;
using Common.Pages.Subscriptions;
using Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Pages.Members {
  public class OnlinePage : BasePage {
    public const string RouterRequestPath = "members/online";
    private const string RouterRequestOnlinePath = "members/onlineonly";

    /// <summary>
    /// Minimum TotalOnline for offering the narrower route: 24 online shows the offer, 23 does not.
    /// </summary>
    private const int Limit = 24;

    public OnlinePage() : base(new RouteRequest("members/online", null, new RouteRequestCache(Models.RouterRequestCacheKey.MemberOnline, RouteRequestCache.ShortCacheValidity)), true) {
      Title = Translation.T("Prisijungę");
    }

    protected override void OnAppearing() {
      base.OnAppearing();
      Reports.Page(GetType(), TitleReports = "Nariai - prisijungę");
    }

    protected override View HeaderTemplate() {

      // No header is built until a paginator exists.
      if (Paginator == null) {
        return null;
      }

      var main = new StackLayout();
      BugFixHelper.BugFix43060(main);

      if (IsFilterVisible && Paginator != null && !string.IsNullOrEmpty(Paginator.SearchParams)) {
        main.Children.Add(new MembersFilterView(this, Paginator.SearchParams, async () => {
          await Navigation.PushAsync(new FilterPage());
        }));
      }
      // Skipped once the page already uses the onlineonly route, so the offer is not shown again
      // after switching.
      if (!RouterRequestOnlinePath.Equals(RouteRequestPath()) && Paginator.TotalOnline != null && Paginator.TotalOnline >= Limit) {
        main.Children.Add(new NoticeView(Translation.T("Rodyti tik dabar naršančius."), Translation.T("Rodyti"), async () => {
          // Switches the route, flags the page for reload, drops its cached results and then
          // updates, so the earlier cached list is not reused for the new route.
          RouteRequestPath(RouterRequestOnlinePath);
          PropertyStorage.SetShouldReloadPage(typeof(OnlinePage));
          await _DropCache();
          await Update(true);
        }));
      } else if (Paginator != null && !string.IsNullOrEmpty(Paginator.SubscriptionTitle) && !Paginator.IsSubscribed) {
        main.Children.Add(new NoticeView(Paginator.SubscriptionTitle, Translation.T("Prenumeruoti"), async () => {
          // A null filter result returns before saving, so no subscription is stored.
          var data = Router.Filter(FilterPrefix(), new RouteParams(Paginator.SubscriptionParams));
          if (data == null) {
            return;
          }
          await SubscriptionModel.Save(data);
          await Navigation.PushAsync(new Subscriptions.MainPage());
          await DropCache();
          await Update();
        }));
      }
      return main;
    }

    /// <summary>
    /// Drops only MemberOnline cache entries, and does nothing when the database cache is disabled.
    /// </summary>
    private async Task _DropCache() {
      if (!Settings.IsDbCacheEnabled) {
        return;
      }
      await Models.Db.CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>{
        RouterRequestCacheKey.MemberOnline,
      });
    }
  }
}
