/*
 * Opens the remind-password web route without authorization, with a translated title and a page
 * report.
 */
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Guest
{
    internal class RemindPasswordWebPage : WebPage
    {
        public RemindPasswordWebPage() : base(Router.Deauthorized(Router.Url(new RouteRequest("user/remindpassword"))), Translation.T("Pamiršai slaptažodį?"), null, true)
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Priminiti slaptažodį");
            Title = Translation.T("Pamiršai slaptažodį?");
        }
    }
}
