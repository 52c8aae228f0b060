/*
 * Shows the positive-feedback screen, which asks the user to rate the app in the platform's store.
 * Each validated appearance rebuilds the content and, when online, logs a positive feedback event.
 * The rate button opens the store address from settings in an external browser and then closes the
 * page; the later button only closes it. With debug logging enabled the layout is wrapped in a
 * debug log view.
 */
using System;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.RateApp
{
    public class PositiveFeedbackPage : BaseContentPage
    {
        public PositiveFeedbackPage() : base()
        {
            Reports.Page(GetType(), "Įvertink: teigiamas");
            Title = T("Įvertink");

            NavigationPage.SetHasNavigationBar(this, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When validation fails the content is not rebuilt and no event is logged.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
            {
                return;
            }

            _Constructor();

            // Logged asynchronously on the main thread after the content is set; offline it is
            // skipped with no alert.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!Connectivity.IsConnected)
                {
                    return;
                }

                await RateAppModel.LogPositiveFeedback();

            }, nameof(OnAppearing));
        }

        private void _Constructor()
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;

            // Parsed once per build and captured by the rate button handler.
            var marketPlaceUrl = new Uri(Settings.MarketPlaceUrl);

            // Any platform other than "Android" gets the Apple store name, which is inserted into
            // the message text.
            var label = Device.RuntimePlatform == "Android" ? "Google Play" : "Apple App Store";

            var layout = new StackLayout
            {
                Padding = 20,
                BackgroundColor = Color.Transparent,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,

                Children =
                {
                    new Label
                    {
                        Text = T("Mums pavyko!"),
                        Margin = new Thickness(20, 20),

                        TextColor = StyleKit.DangerBackgroundColor,
                        HorizontalTextAlignment = TextAlignment.Center,

                        FontSize = 27,
                    },

                    new Label
                    {
                        Text = T("Būtume labai dėkingi, jei parašytum gerą įvertinimą ir \"" + label + "\" programėlių parduotuvėje. Skolingi neliksime!"),
                        Margin = new Thickness(20, 20, 20, 40),

                        TextColor = StyleKit.ContentTextColor,
                        HorizontalTextAlignment = TextAlignment.Center,

                        FontSize = 15,
                    },
                },
            };

            layout.Children.Add(AppButton.Primary(T("Įvertink"), async (sender, e) =>
            {
                // Offline, the user gets an alert and the page stays open, so the store is not
                // opened.
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }

                // Any exception from opening the browser is swallowed so the page is still popped
                // afterwards.
                try
                {
                    await Xamarin.Essentials.Browser.OpenAsync(marketPlaceUrl, Xamarin.Essentials.BrowserLaunchMode.External);
                }
                catch
                {
                }

                await NavigationPopAsync();

            }, null, FontAttributes.None, "RateButton", GetType(), "Įvertink"));

            // Closes the page without opening the store.
            layout.Children.Add(AppButton.Simple(T("Vėliau"), async (sender, args) => 
            {
                await NavigationPopAsync();
            }, null, null, FontAttributes.None, "RateButton", GetType(), "Įvertink"));

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(layout, GetType());
            }
            else
            {
                Content = layout;
            }
        }
    }
}
