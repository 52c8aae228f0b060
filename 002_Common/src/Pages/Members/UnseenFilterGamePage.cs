/*
 * Filter page for the unseen-members game. It reuses FilterPage with the Member prefix but
 * replaces the main form, gender and location sections with empty layouts. On close it flags both
 * unseen pages for reload, asks the optional tabbed parent to reload the game page and drops the
 * around-members cache.
 */
using System;
using System.Threading.Tasks;
using Common.Pages;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Models.Route;
using System.Collections.Generic;
using Common.Models.Db;

namespace Common.Pages.Members {
  internal class UnseenFilterGamePage : FilterPage {
    /// <summary>
    /// Null when built with the parameterless constructor, in which case close skips the parent
    /// reload.
    /// </summary>
    private readonly UnseenTabbedPage _tabbedParent;

    public UnseenFilterGamePage() : base(new RouteRequest("members/filter", Router.Filter("Member", new RouteParams()))) {
      Reports.Page(GetType(), TitleReports = "Nariai - filtras");
    }

    public UnseenFilterGamePage(UnseenTabbedPage parent) : base(new RouteRequest("members/filter", Router.Filter("Member", new RouteParams()))) {
      _tabbedParent = parent;
      Reports.Page(GetType(), TitleReports = "Nariai - filtras");
    }

    protected override async Task CloseCallback() {
      PropertyStorage.SetShouldReloadPage(typeof(UnseenPage));
      PropertyStorage.SetShouldReloadPage(typeof(UnseenGamePage));
      _tabbedParent?.ReloadGamePage(typeof(UnseenGamePage));
      // Only the MemberAround cache key is dropped here; the two unseen pages rely on the reload
      // flags set above.
      await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>{
        RouterRequestCacheKey.MemberAround
      });
    }

    protected override StackLayout Form(ScrollView parent, MemberFilterItem data) => new StackLayout();

    protected override StackLayout FormGender(FilterItem data) => new StackLayout();

    protected override string FilterPrefix() => "Member";

    protected override StackLayout FormLocation(FilterItem data) => new StackLayout();
  }
}
