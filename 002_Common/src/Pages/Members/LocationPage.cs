/*
 * Lists members by location: optional city, region, country and sex become the "m", "r", "v" and
 * "sex" parameters of the members/bylocation route, cached under the member-location key with
 * short validity.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Helpers;
using Xamarin.Forms.Xaml;
using Common.Models.Route;
using Common.Helpers;

namespace Common.Pages.Members {
  internal class LocationPage : BasePage {
    public LocationPage(string title, int? cityId = null, int? regionId = null, int? countryId = null, int? sex = null) : base(new RouteRequest("members/bylocation", new RouteParams().Set("m", cityId, true).Set("r", regionId, true).Set("v", countryId, true).Set("sex", sex, true), new RouteRequestCache(RouterRequestCacheKey.MemberLocation, RouteRequestCache.ShortCacheValidity))) {
      Reports.Page(GetType(), TitleReports = "Nariai pagal vietovę");
      // A null title falls back to Settings.DefaultTitle.
      Title = title ?? Settings.DefaultTitle;
    }
  }
}
