/*
 * Opens the credits payment web page for the current locale with authorization and the given
 * title. The default locale uses the base path; other locales append "_" and the locale code.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Payments
{
    internal class CreditsOtherPage : WebPage
    {
        public CreditsOtherPage(string title) : base(
            Router.Authorized(Auth.Ident, Router.FullVersion(new RouteRequest(
                Translation.IsLocaleDefault ? "/bramelin/kreditai_app.cfm" : $"/bramelin/kreditai_app_{Translation.Locale}.cfm",
                null, null, null, false
            ))), title, null, true, true)
        {
            // Assigns TitleReports and reports the page view with it.
            Helpers.Reports.Page(GetType(), TitleReports = "Kreditai mokėjimai");
        }
    }
}
