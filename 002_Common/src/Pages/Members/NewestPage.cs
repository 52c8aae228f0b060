/*
 * Lists the newest members from the members/new route, cached under the newest-members key with
 * short validity. The constructors differ only in route parameters: fromFilter false, fromFilter
 * taken from the caller, or a parameter set given by the caller. The page report is logged on
 * every appearance rather than once at construction.
 */
using Lottie.Forms;
using SkiaSharp;
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models;
using Common.Models.Views;
using Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Pages.Members {
  public class NewestPage : BasePage {
    public const string RouterRequestPath = "members/new";

    public NewestPage() : base(new RouteRequest("members/new", new RouteParams().Set("fromFilter", false, true), new RouteRequestCache(Models.RouterRequestCacheKey.MemberNewest, RouteRequestCache.ShortCacheValidity)), true) {
      Title = Translation.T("Naujausi");
    }

    public NewestPage(bool fromSubscriptionPage = false) : base(new RouteRequest("members/new", new RouteParams().Set("fromFilter", fromSubscriptionPage, true), new RouteRequestCache(Models.RouterRequestCacheKey.MemberNewest, RouteRequestCache.ShortCacheValidity)), true) {
      Title = Translation.T("Naujausi");
    }

    /// <summary>
    /// Replaces the fromFilter parameter with the caller's own parameters while keeping the same
    /// cache key.
    /// </summary>
    public NewestPage(RouteParams param) : base(new RouteRequest("members/new", param, new RouteRequestCache(Models.RouterRequestCacheKey.MemberNewest, RouteRequestCache.ShortCacheValidity)), true) {
      Title = Translation.T("Naujausi");
    }

    protected override void OnAppearing() {
      base.OnAppearing();
      Reports.Page(GetType(), TitleReports = "Nariai - naujausi");
    }
  }
}
