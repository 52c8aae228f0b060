/*
 * Member profile page that leaves loading to BaseProfileDetailsPage, either from a list item with
 * optional list request, list and ads id, or from a bare id.
 */
using Common.Pages;
using Common.Models;
using Common.Models.Route;
using Common.Helpers;
using Common.DataModels;
using Common.Models.Views;
using Xamarin.Forms.Xaml;
using ProfileItem = Common.DataModels.MemberListItem;
using Common.Models.Route;
using Common.Models;
using Common.Helpers;

namespace Common.Pages.Members {
  internal class ProfilePage : BaseProfileDetailsPage {
    public ProfilePage(ProfileItem item, RouteRequest listRequest = null, IGenericPaginator<ProfileItem> list = null, string adsId = null) : base(item, listRequest, list, adsId) {
      // A null item gives an empty title; the id constructor passes no title, so Title becomes
      // null there.
      _Constructor(item != null ? item.Title : string.Empty);
    }

    public ProfilePage(long id) : base(id) {
      _Constructor();
    }

    private void _Constructor(string title = null) {
      Reports.Page(GetType(), TitleReports = "Nario profilis");
      Title = title;
    }
  }
}
