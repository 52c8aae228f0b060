/*
 * Lists all members on a BasePage loaded from "members/all". The response is cached under
 * MemberAll with the short validity, and a page view is reported each time the page appears.
 */
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Members
{
    public class AllPage : BasePage
    {
        public const string RouterRequestPath = "members/all";

        public AllPage() : base(
            new RouteRequest(
                RouterRequestPath,
                null,
                new RouteRequestCache(RouterRequestCacheKey.MemberAll, RouteRequestCache.ShortCacheValidity), null), true)
        {
            Title = Translation.T("Visi");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs after base.OnAppearing and also assigns TitleReports.
            Helpers.Reports.Page(this.GetType(), TitleReports = "Nariai - visi");
        }
    }
}
