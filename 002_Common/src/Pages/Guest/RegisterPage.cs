/*
 * Builds the first registration step. An email form's button checks the address with the server
 * and, when no error text comes back, opens RegisterWebPage with that email. Social sign-up
 * buttons are filled in later, on the main thread, into a holder that is already placed in the
 * form. A footer link swaps this page for the login page. All content is built in _Constructor,
 * which is also handed out as a callback and rebuilds the whole page when run.
 */
using System;
using System.Linq;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Common.Pages.Texts;
using Xamarin.Forms;
using Service = Common.Models.Service;

namespace Common.Pages.Guest
{
    internal class RegisterPage : BasePage
    {
        public RegisterPage()
        {
            Title = Translation.T("Registruokis");

            Helpers.Reports.Page(GetType(), "Registracija");

            NavigationPage.SetHasNavigationBar(this, true);

            // Content building lives in its own method so it can be passed as a callback to
            // AppendSocialLayout below.
            _Constructor();
        }

        private void _Constructor()
        {
            var root = new StackLayout {
                Padding = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            root.Children.Add(new Label
            {
                Text = Translation.T("Prisijunk prie didžiausio Lietuvoje pažinčių klubo ir gauk dovanų VIP narystę, 50 kreditų ir 3 virtualias dovanas."),
                Style = StyleKit.ContentLabelStyle(),
                FontSize = 15,
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalTextAlignment = TextAlignment.Center
            });

            var formLayout = new StackLayout()
            {
                Spacing = 20,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            root.Children.Add(formLayout);

            formLayout.Children.Add(new Label
            {
                Text = Translation.T("Kokiu el. paštu registruosies?"),
                Style = StyleKit.ContentLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 19,
                Margin = new Thickness(0, 0, 0, 10),
            });

            // The returned entry is read inside the button handler, so the address checked is
            // whatever is typed at tap time.
            var email = AppForm.Entry(formLayout, null, null, placeholder:Translation.T("El. paštas"));

            formLayout.Children.Add(AppButton.Primary(Translation.T("Toliau"), async (sender, e) =>
            {
                // When offline, a tap only shows an alert; the button stays enabled and no server
                // call is made.
                if (!Helpers.Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }
                if (sender is Button self)
                {
                    // The button is disabled while the check and navigation run, so repeated taps
                    // cannot start parallel checks. It is re-enabled on the error path and after
                    // the push, so it is usable when the user comes back.
                    self.IsEnabled = false;
                    var response = await Service.RegistrationModel.CheckEmail(email.Text);
                    // A non-empty response is treated as a message: it is translated, shown with
                    // the page title, and the flow stops. A null or empty response means the
                    // address passed.
                    if (!String.IsNullOrEmpty(response))
                    {
                        await Notify(Translation.T(response), Title);
                        self.IsEnabled = true;
                        return;
                    }

                    // The email is forwarded to RegisterWebPage, which puts it into the
                    // registration URL.
                    await Navigation.PushAsync(new RegisterWebPage(email.Text));
                    self.IsEnabled = true;
                }
            }, null, FontAttributes.None, "RegisterPageButton", GetType(), "Registruokis"));

            // Social media
            var outputLayout = new StackLayout();
            // outputLayout is added to the form right away (below) as an empty holder and filled
            // later, so the form shows before the social buttons are ready.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                var layout = new StackLayout();
                // _Constructor is passed as both callbacks, so any callback AppendSocialLayout
                // runs rebuilds this page's entire content from scratch.
                await AppendSocialLayout(layout, _Constructor, _Constructor, Translation.T("Registruokis su Facebook"),
                    Translation.T("Registruokis su Google"));
                // If no social buttons were appended, nothing is shown, not even the separator
                // label. Clearing first stops the holder from ending up with two separators and
                // button sets if it already has children.
                if (layout.Children.Any())
                {
                    if (outputLayout.Children.Any())
                    {
                        outputLayout.Children.Clear();
                    }

                    outputLayout.Children.Add(new Label
                    {
                        Text = Translation.T("arba"),
                        Style = StyleKit.ContentLabelStyle(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 15,
                        Margin = new Thickness(0, 0, 0, 10), 
                    });                    
                    outputLayout.Children.Add(layout);
                }
            });
            formLayout.Children.Add(outputLayout);

            var footer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            footer.Children.Add(new Label
            {
                TextColor = StyleKit.ContentTextColor, 
                VerticalOptions = LayoutOptions.Center, 
                Text = Translation.T("Jau turi paskyrą?")
            });
            footer.Children.Add(AppButton.LinkButton(Translation.T("Prisijunk"), async (sender, args) =>
            {
                await Navigation.PushAsync(new LoginPage());
                // Removing this page after pushing the login page replaces it in the stack, so
                // going back from login skips the registration form.
                Navigation.RemovePage(this);
            }));
            root.Children.Add(footer);

            var output = new ScrollView() {
                Content = root,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            
            BackgroundColor = StyleKit.ContentBackgroundColor;

            // In debug-log mode the scroll view is wrapped in DebugLogLayoutView instead of being
            // set directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(output, GetType());
                return;
            }

            Content = output;
        }
    }
}
