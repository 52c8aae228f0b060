/*
 * Opens the VIP GOLD payment web page for the current locale with authorization and the "callback"
 * parameter set to "true". The title defaults to a translated text when none is given.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Payments
{
    internal class VipGoldOtherPage : WebPage
    {
        public VipGoldOtherPage(string title = null) : base(
            Router.Authorized(Auth.Ident, Router.FullVersion(new RouteRequest(
                Translation.IsLocaleDefault ? "/bramelin/vip_gold_app.cfm" : $"/bramelin/vip_gold_app_{Translation.Locale}.cfm",
                new RouteParams().Set("callback", "true"), null, null, false
            ))), title ?? Translation.T("Tapk VIP GOLD nariu!"), null, true, true)
        {
            // Assigns TitleReports and reports the page view with it.
            Helpers.Reports.Page(GetType(), TitleReports = "VIP GOLD mokėjimai");
        }
    }
}
