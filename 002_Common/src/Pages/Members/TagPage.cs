/*
 * Lists members who share one interest via members/bytag and updates the MembersByTag filter with
 * the tag when built. When nothing matches and age is not ignored, the empty view saves the tag
 * name and a filter holding only the tag, then falls back to the base empty view. With ignoreAge
 * set, it shows a fixed notice instead.
 */
using Common.Models.Locale;
using Common.Models.Route;
using Common.DataModels;
using Common.Models.Views;
using Common.Models;
using Common.Helpers;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Common.Models.Route;

namespace Common.Pages.Members {
  internal class TagPage : BasePage {
    private readonly bool _ignoreAge;
    private readonly int _tag;
    private readonly string _title;

    public TagPage(int tag, string title, bool ignoreAge = false) : base(new RouteRequest("members/bytag", new RouteParams().Set("pomegis", tag, true).Set("ignoreAge", ignoreAge, true))) {
      Reports.Page(GetType(), TitleReports = "Nariai pagal pomėgius");
      Router.UpdateFilter(FilterPrefix(), "pomegis", tag);
      Title = title ?? Settings.DefaultTitle;
      _ignoreAge = ignoreAge;
      _tag = tag;
      _title = title;
    }

    protected sealed override string FilterPrefix() => "MembersByTag";

    protected override View EmptyView() {
      if (_ignoreAge) {
        return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png", Translation.T("Nėra klubo narių su šiuo pomėgiu."), null, Prepend());
      }
      var @params = new RouteParams().Set("pomegis", _tag, true);
      PropertyStorage.TagName = _title;
      Router.SetFilter(FilterPrefix(), @params);
      return base.EmptyView();
    }
  }
}
