/*
 * Shows a member's interests as wrapping tag buttons loaded from members/moretags with long
 * caching. ContentCallback checks the data and its user. _Content then places the tags in a padded
 * scroll view inside a notification layout. Each tag with an id opens the members-by-tag list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
  internal class ProfileTagPage : GenericJsonContentPage<GenericContainer<List<MemberTagListItem>>> {
    public ProfileTagPage(long id) : base(new RouteRequest("members/moretags", new RouteParams().Set("id", id, true), new RouteRequestCache(Models.RouterRequestCacheKey.MemberProfileTag, RouteRequestCache.LongCacheValidity))) {
      Reports.Page(GetType(), TitleReports = "Nario pomėgiai");
      Title = Translation.T("Pomėgiai");
    }

    protected override string FilterPrefix() => "Member";

    /// <summary>
    /// Null data returns silently and a failed user check also stops. A null tag list shows the
    /// no-results page instead of empty content.
    /// </summary>
    protected override async Task ContentCallback(GenericContainer<List<MemberTagListItem>> data, ContentCallbackType type = ContentCallbackType.Default) {
      if (data == null) {
        return;
      }

      if (!await IsContentCallbackValid(data.User)) {
        return;
      }

      if (data.Data != null) {
        _Content(data, type);
      } else {
        NoResultsPage();
      }
    }

    private void _Content(GenericContainer<List<MemberTagListItem>> data, ContentCallbackType type) {
      if (data == null) {
        return;
      }

      var main = new StackLayout {
        Padding = new Thickness(20, 10),
        Spacing = 20
      };

      main.Children.Add(_Tags(data.Data));

      var scroll = new ScrollView {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        Content = main
      };

      BackgroundColor = StyleKit.ContentBackgroundColor;
      // Notifications sit at the bottom; with debug logging on, the layout is wrapped again in a
      // debug log view.
      var layout = new NotifyLayoutView(this, scroll, null, null, type, NotifyLayoutPosition.Bottom);
      if (Settings.IsDebugLogEnabled) {
        Content = new DebugLogLayoutView(layout, GetType());
        return;
      }
      Content = layout;
    }

    /// <summary>
    /// A null or empty list gives an empty StackLayout, so the caller can always add the result.
    /// </summary>
    private StackLayout _Tags(List<MemberTagListItem> data) {
      if (data == null) {
        return new StackLayout();
      }

      if (!data.Any()) {
        return new StackLayout();
      }

      // Row direction with wrapping lets tags flow onto new lines when the width runs out.
      var main = new FlexLayout {
        Direction = FlexDirection.Row,
        Wrap = FlexWrap.Wrap
      };

      foreach (var v in data) {
        var tile = AppButton.Tag(v.Name, v.CategorySlug, v.Intersects, async (sender, args) => {
          // Tags without a TagId stay tappable but do nothing.
          if (!v.TagId.HasValue) {
            return;
          }
          await Navigation.PushAsync(new TagPage(v.TagId.Value, v.Name));
        });
        main.Children.Add(tile);
      }

      var content = new StackLayout {
        HorizontalOptions = LayoutOptions.FillAndExpand
      };
      content.Children.Add(main);
      return content;
    }
  }
}
