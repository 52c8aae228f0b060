/*
 * Shows the web registration pages. One constructor opens the continue-from-app route with an
 * email. The other opens the register2 route with an ident and can block going back. Both run
 * _RegisterPageLoaded on each PageLoaded, which requests a location update once and copies the
 * stored coordinates into the page's form.
 */
using System;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Guest
{
    internal class RegisterWebPage : WebPage
    {
        private bool _locationRequested;
        readonly bool _backButtonDisabled = false;

        public RegisterWebPage(string email) : base(Router.Deauthorized(Router.Url(new RouteRequest(
            "registration/continuefromapp", new RouteParams().Set("email", email, true)))), Translation.T("Registruokis"), null, true)
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Registracija");
            Title = Translation.T("Registruokis");
            PageLoaded += _RegisterPageLoaded;
        }

        /// <summary>
        /// Returning true consumes the back press. With the email constructor the field stays
        /// false, so back works as usual.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return _backButtonDisabled;
        }

        public RegisterWebPage(string ident, bool backButtonDisabled = false) : base(Router.Deauthorized(Router.Url(new RouteRequest(
            "user/register2", new RouteParams().Set("ident", ident, true)))), Translation.T("Registruokis"), null, true)
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Registracija");
            Title = Translation.T("Registruokis");
            _backButtonDisabled = backButtonDisabled;

            // Quick fix for Android back button pressed when position has only 2 pages in the navigation stack that will cause escape from the app
            if (_backButtonDisabled) NavigationPage.SetHasBackButton(this, false);

            PageLoaded += _RegisterPageLoaded;
        }

        /// <summary>
        /// Runs on every page load. The location update is requested only on the first load and is
        /// not waited for here, so the injected script uses whatever coordinates PropertyStorage
        /// holds at that moment.
        /// </summary>
        private void _RegisterPageLoaded(string url)
        {
            if (!_locationRequested)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () => { await Helpers.Geolocation.Update(true); });
                _locationRequested = true;
            }

            //INJECT JS TO WEBVIEW
            var js = @"
                function foo() {
                    if (document.getElementById('Latitude') !== null) {
                        document.getElementById('Latitude').value = '" + PropertyStorage.GeolocationLat + @"';
                    }
                    if (document.getElementById('Longitude') !== null) {
                        document.getElementById('Longitude').value = '" + PropertyStorage.GeolocationLng + @"';
                    }
                }
                foo();
            ";
            // The script is injected only when both latitude and longitude are stored. It sets
            // each input only if that element exists on the loaded page.
            if (!String.IsNullOrEmpty(PropertyStorage.GeolocationLat) && !String.IsNullOrEmpty(PropertyStorage.GeolocationLng)) Javascript(js);
        }
    }
}
