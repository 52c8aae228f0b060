/*
 * Shows an ad banner page whose URL carries the user's profile values, the banner size and the
 * banner source. On Android, each navigation from the banner is routed: links to other sites open
 * in the browser and the banner reloads, ad-host links open an in-app web page, and app-scheme
 * links go through RouterNavigation. The routing runs on the main thread through
 * ExtendedMainThread.
 */
using System;
using System.Threading.Tasks;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Payments;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models.Views
{
	public class AdBannerWebView : AdWebView
	{
        public AdBannerWebView(AdBannerSizeType size, AdBannerSourceType source)
        {
            // The same dimensions entry also supplies the width and height query values in _Url.
            var dimensions = Settings.AdBannerDimensions[size];

            HeightRequest = dimensions.Height;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            Source = new UrlWebViewSource()
            {
                Url = _Url(size, source)
            };
            // The Navigating handler is attached only on Android, so on other platforms links
            // follow the web view's default handling.
            if (Device.RuntimePlatform == "Android")
                Navigating += (object sender, WebNavigatingEventArgs args) =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // Any other URL without this host goes to the browser and the banner is
                        // reloaded; ad host and app scheme links are left to the checks below.
                        if (!args.Url.Contains("friendsite.example") && !Router.IsAdHost(args.Url) && !Router.IsAppSchema(args.Url))
                        {
                            // If the browser fails to open, the empty catch ignores the error and
                            // the banner is still reset to a fresh URL.
                            args.Cancel = true;
                            try
                            {
                                await Browser.OpenAsync(args.Url);
                            }
                            catch
                            {

                            }
                            Source = new UrlWebViewSource()
                            {
                                Url = _Url(size, source)
                            };
                            return;
                        }
                        // Ad-host links stay inside the app, opened with an authorized URL in a
                        // pushed WebPage.
                        if (Router.IsAdHost(args.Url))
                        {
                            args.Cancel = true;
                            await _OpenWebPage(args.Url);
                            return;
                        }
                        // App-scheme links are resolved into app pages or external targets by
                        // _Navigation.
                        if (Router.IsAppSchema(args.Url))
                        {
                            args.Cancel = true;
                            await _Navigation(args.Url);
                            return;
                        }
                    });
                };
        }

        /// <summary>
        /// If the route maps to an app page, that page is pushed. When billing is disabled, the
        /// VipPage and CreditsPage routes are swapped for their Other variants, with titles passed
        /// through T(). If the route is external, it is reported through Router.Url and opened in
        /// the external browser. Any other route opens as an in-app web page.
        /// </summary>
        async Task _Navigation(string url)
        {
            var navigation = new RouterNavigation(url);
            if (navigation.Exists())
            {
                var type = navigation.Page().GetType();
                if (PropertyStorage.IsBillingEnabled == false)
                {
                    if (type == typeof(VipPage))
                    {
                        await Navigation.PushAsync(new VipOtherPage("Tapk VIP nariu!".T()));
                        return;
                    }
                    if (type == typeof(CreditsPage))
                    {
                        await Navigation.PushAsync(new CreditsOtherPage("Pirkti kreditų".T()));
                        return;
                    }
                }
                await Navigation.PushAsync(navigation.Page());
            }
            else if (navigation.External())
            {
                Router.Url(new RouteRequest(navigation));
                try
                {
                    await Browser.OpenAsync(url, BrowserLaunchMode.External);
                }
                catch
                {
                    
                }

            }
            else
            {
                await _OpenWebPage(url);
            }
        }
        async Task _OpenWebPage(string url)
        {
            // Wraps the URL with Auth.Ident through Router.Authorized before it is pushed in a
            // WebPage.
            var routableUrl = Router.Authorized(Auth.Ident, url, true);
            await Navigation.PushAsync(new Pages.WebPage(routableUrl, null, null, true));
        }


        /// <summary>
        /// The source enum is sent as its integer value. The dark flag lets the banner match the
        /// current theme when the URL is built.
        /// </summary>
        private static string _Url(AdBannerSizeType size, AdBannerSourceType source)
        {
            var dimension = Settings.AdBannerDimensions[size];
            var url = new RouteRequest("banners/index", new RouteParams()
                .Set("id", PropertyStorage.Id)
                .Set("sex", PropertyStorage.Sex)
                .Set("age", PropertyStorage.Age)
                .Set("city", PropertyStorage.CityId)
                .Set("foreigner", PropertyStorage.IsForeigner)
                .Set("dark", PropertyStorage.IsDarkModeEnabled)
                .Set("width", dimension.Width)
                .Set("height", dimension.Height)
                .Set("source", (int)source)
            );
            return Router.Service(url);
        }
	}
}
