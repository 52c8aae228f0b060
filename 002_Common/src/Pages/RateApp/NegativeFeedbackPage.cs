/*
 * Shows the negative-feedback screen: a message, a free-text entry and send and close buttons.
 * Each time the page appears and passes navigation validation, the content is rebuilt and, when
 * online, a negative feedback event with no text is logged. The send button logs the entered text
 * and closes the page; close only closes it. With debug logging enabled the layout is wrapped in a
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
    public class NegativeFeedbackPage : BaseContentPage
    {
        public NegativeFeedbackPage() : base()
        {
            Reports.Page(GetType(), "Įvertink: neigiamas");
            Title = T("Įvertink");

            NavigationPage.SetHasNavigationBar(this, true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When validation fails nothing is built or logged for this appearance.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
            {
                return;
            }

            _Constructor();

            // Logging runs as a separate main-thread task, so the page is already laid out when
            // the request is made; offline it is skipped without any alert.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!Connectivity.IsConnected)
                {
                    return;
                }

                await RateAppModel.LogNegativeFeedback(null);

            }, nameof(OnAppearing));
        }

        /// <summary>
        /// Replaces Content with a freshly built layout, so anything typed earlier is lost when the
        /// page appears again.
        /// </summary>
        private void _Constructor()
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;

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
                        Text = T("Oops!"),
                        Margin = new Thickness(20, 20),

                        TextColor = StyleKit.DangerBackgroundColor,
                        HorizontalTextAlignment = TextAlignment.Center,

                        FontSize = 27,
                    },

                    new Label
                    {
                        Text = T("Mums labai gaila, kad kažkas nepatiko. Norėtume pasitaisyti - parašyk, kur galėtume būti tobulesni."),
                        Margin = new Thickness(20, 20, 20, 20),

                        TextColor = StyleKit.ContentTextColor,
                        HorizontalTextAlignment = TextAlignment.Center,

                        FontSize = 15,
                    },

                    new Entry
                    {
                        Margin = new Thickness(20, 20, 20, 40),

                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        Placeholder = "Atsiliepimas"

                    },
                },
            };

            // Depends on child order: index 2 is the Entry declared third above, so inserting or
            // reordering children before it breaks this cast.
            var entry = (Entry)layout.Children[2];

            // Offline, an alert is shown and the page stays open so the text is kept; online, the
            // text is logged before the page is popped.
            layout.Children.Add(AppButton.Primary(T("Siųsti"), async (sender, e) =>
            {
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }

                await RateAppModel.LogNegativeFeedback((string)entry.Text);

                await NavigationPopAsync();

            },null, FontAttributes.None, "Rate", GetType(), "Siųsti"));

            // Pops without sending the entered text.
            layout.Children.Add(AppButton.Simple(T("Uždaryti"), async (sender, args) =>
            {
                await NavigationPopAsync();
            }, null, null, FontAttributes.None, "RateButton", GetType(), "Įvertink"));

            // The debug wrapper receives the same layout, so buttons and entry behave the same
            // either way.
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
