/*
 * Lists popular members from members/popular. When the paginator marks the list hidden, it shows a
 * VIP popup and turns off the header, item taps and action sheets. The hidden check runs after
 * each base list build, so the popup follows every content refresh of a hidden list.
 */
using System;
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
  public class PopularPage : BasePage {
    public const string RouterRequestPath = "members/popular";

    public PopularPage(RouterNavigation nav = null) : base(new RouteRequest("members/popular", null, new RouteRequestCache(Models.RouterRequestCacheKey.MemberPopular, RouteRequestCache.ShortCacheValidity)), true) {
      Title = Translation.T("Top");
    }

    public PopularPage() : base(new RouteRequest("members/popular", null, new RouteRequestCache(Models.RouterRequestCacheKey.MemberPopular, RouteRequestCache.ShortCacheValidity)), true) {
      Title = Translation.T("Top");
    }

    protected override void OnAppearing() {
      base.OnAppearing();
      Reports.Page(GetType(), TitleReports = "Nariai - populiarūs");
    }

    protected override void ListViewContent(bool preloader = false) {
      base.ListViewContent(preloader);
      if (Paginator != null && Paginator.IsHidden) {
        ShowPopularMemberVipPopup();
      }
    }

    protected override View HeaderTemplate() {

      if (Paginator == null) {
        return null;
      }

      // A hidden list gets no header at all, not even the filter summary.
      if (Paginator.IsHidden) {
        return null;
      }

      var main = new StackLayout();
      BugFixHelper.BugFix43060(main);

      // The header exists only when the filter is visible and search parameters are non-empty;
      // otherwise the method returns null.
      if (IsFilterVisible && Paginator != null && !string.IsNullOrEmpty(Paginator.SearchParams)) {
        main.Children.Add(new MembersFilterView(this, Paginator.SearchParams, async () => {
          await Navigation.PushAsync(new FilterPage());
        }));
        return main;
      }

      return null;
    }

    protected override async Task ItemTappedCallback(MemberListItem data, IGenericPaginator<MemberListItem> list) {
      // Taps on a hidden list are ignored, and base handling runs only for visible lists.
      if (Paginator != null && Paginator.IsHidden) {
        return;
      }
      await base.ItemTappedCallback(data, list);
    }

    protected override async Task ActionSheetAlert(MemberListItem item) {
      // Same hidden-list guard as for taps, applied to the action sheet.
      if (Paginator != null && Paginator.IsHidden) {
        return;
      }
      await base.ActionSheetAlert(item);
    }
  }
}
