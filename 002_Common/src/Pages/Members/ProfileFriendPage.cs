/*
 * Lists the friends of one member through members/friends, using the member's id, cached under the
 * profile-friend key with long validity.
 */
using Common.Models.Locale;
using Common.Models.Route;
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms.Xaml;
using ProfileItem = Common.DataModels.MemberItem;
using Common.Models.Route;

namespace Common.Pages.Members {
  internal class ProfileFriendPage : BasePage {
    /// <summary>
    /// item must be non-null, because its Id is read while the base request is built.
    /// </summary>
    public ProfileFriendPage(ProfileItem item) : base(new RouteRequest("members/friends", new RouteParams().Set("id", item.Id, true), new RouteRequestCache(Models.RouterRequestCacheKey.MemberProfileFriend, RouteRequestCache.LongCacheValidity))) {
      Reports.Page(GetType(), TitleReports = "Nario draugai");
      Title = Translation.T("Draugai");
    }
  }
}
