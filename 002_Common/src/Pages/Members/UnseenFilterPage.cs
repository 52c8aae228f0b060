/*
 * Filter page for the unseen-members list. It matches the game filter page except that it keeps
 * the gender section and asks the tabbed parent to reload the UnseenPage tab on close. Both unseen
 * pages are still flagged for reload and the around-members cache is dropped.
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
  internal class UnseenFilterPage : FilterPage {
    private readonly UnseenTabbedPage _tabbedParent;

    public UnseenFilterPage() : base(new RouteRequest("members/filter", Router.Filter("Member", new RouteParams()))) {
      Reports.Page(GetType(), TitleReports = "Nariai - filtras");
    }

    /// <summary>
    /// parent defaults to null, in which case close skips the parent reload.
    /// </summary>
    public UnseenFilterPage(UnseenTabbedPage parent = null) : base(new RouteRequest("members/filter", Router.Filter("Member", new RouteParams()))) {
      _tabbedParent = parent;
      Reports.Page(GetType(), TitleReports = "Nariai - filtras");
    }

    protected override async Task CloseCallback() {
      PropertyStorage.SetShouldReloadPage(typeof(UnseenPage));
      PropertyStorage.SetShouldReloadPage(typeof(UnseenGamePage));
      // Unlike the game filter page, the parent is asked to reload UnseenPage rather than
      // UnseenGamePage.
      _tabbedParent?.ReloadGamePage(typeof(UnseenPage));
      await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>{
        RouterRequestCacheKey.MemberAround
      });
    }

    protected override StackLayout Form(ScrollView parent, MemberFilterItem data) => new StackLayout();

    protected override string FilterPrefix() => "Member";

    protected override StackLayout FormLocation(FilterItem data) => new StackLayout();
  }
}
