/*
 * Opens the fortune page of one member. The route carries the member's Id as its id parameter
 * behind Router.Authorized, so item must not be null, and the view is reported on construction.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Fortuna
{
    internal class ProfilePage : WebPage
    {
        public ProfilePage(DataModels.MemberItem item) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("fortuna/member", new RouteParams().Set("id", item.Id)))), Translation.T("Astrologija"))
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Profilio fortūna");
        }
    }
}
