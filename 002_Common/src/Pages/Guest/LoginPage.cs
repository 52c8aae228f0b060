/*
 * Builds the email/password login screen: two entries, a submit button, social buttons added once
 * the provider configuration has been loaded, and links to password recovery and registration.
 * Tapping submit and pressing return in the password field both go through _AuthorizeHandler,
 * which validates the fields, remembers the email and calls the inherited Authorize. The button is
 * disabled and relabelled while a login is running. _Constructor builds the whole content and can
 * run more than once, because it is also passed as the success and failure callback for social
 * sign-in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Guest
{
    internal class LoginPage : BasePage
    {
        /// <summary>
        /// Prefilled from PropertyStorage.AuthEmail, which _AuthorizeHandler saves before every
        /// attempt.
        /// </summary>
        private readonly Entry _email;
        private readonly Entry _password;
        /// <summary>
        /// Held in a field so that a later run of _Constructor can detach the previous handler
        /// before attaching a new one.
        /// </summary>
        private EventHandler _passwordCompleted;

        public LoginPage()
        {
            _email = new Entry
            {
                AutomationId = "LoginFormEmailEntry",
                Placeholder = Translation.T("El. paštas"),
                Keyboard = Keyboard.Email,
                Style = StyleKit.ContentEntryStyle(),
                Text = PropertyStorage.AuthEmail
            };

            _password = new Entry
            {
                AutomationId = "LoginFormPasswordEntry",
                Placeholder = Translation.T("Slaptažodis"),
                Style = StyleKit.ContentEntryStyle(),
                IsPassword = true,
                MaxLength = 30
            };

            Title = Translation.T("Prisijungti");
            Reports.Page(GetType(), "Prisijungti");

            NavigationPage.SetHasNavigationBar(this, true);

            _Constructor();
        }

        private void _Constructor()
        {
            // Pressing return in the email field moves focus to the password field; any exception
            // from Focus is ignored.
            _email.Completed += (sender, e) =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        _password.Focus();
                    }
                    catch
                    {
                    }
                });
            };

            var submit = AppButton.Primary(
                Translation.T("Prisijungti"),
                async (sender, e) =>
                {
                    // The handler relies on the sender being the button, so it can restore that
                    // button afterwards; any other sender does nothing.
                    if (!(sender is Button button))
                    {
                        return;
                    }

                    // The original label is saved so it can be put back once the progress text
                    // "Jungiamasi..." is no longer needed.
                    var label = button.Text;

                    // The button stays disabled for the whole login, so repeated taps cannot start
                    // a second concurrent attempt.
                    button.IsEnabled = false;
                    button.Text = Translation.T("Jungiamasi...");

                    await _AuthorizeHandler();

                    button.IsEnabled = true;
                    button.Text = label;
                },
                null,
                FontAttributes.None,
                "LoginFormSubmitButton",
                GetType(),
                "Prisijungti"
            );

            var form = new StackLayout
            {
                Padding = 20,
                Spacing = 20,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label
                    {
                        Text = Translation.T("Prisijungimo duomenys"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 19,
                        Style = StyleKit.ContentLabelStyle(),
                        Margin = new Thickness(0, 0, 0, 10)
                    },
                    new StackLayout
                    {
                        Children =
                        {
                            _email,
                            _password
                        }
                    },
                    submit
                }
            };

            // An empty container goes into the form straight away and is filled later on the main
            // thread, so the form appears without waiting for the social configuration request.
            var output = new StackLayout();

            // ReSharper disable once AsyncVoidLambda
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                var more = new StackLayout();

                // Both callbacks are _Constructor, so a finished social sign-in, successful or
                // not, rebuilds this page's content.
                await AppendSocialLayout(more, _Constructor, _Constructor, Translation.T("Prisijungti su Facebook"), Translation.T("Prisijungti su Google"));

                // If no provider button was added, for example when the iOS configuration came
                // back null or both flags were false, the "arba" separator is not shown either.
                if (!more.Children.Any())
                {
                    return;
                }

                if (output.Children.Any())
                {
                    output.Children.Clear();
                }

                output.Children.Add(
                    new Label
                    {
                        Text = Translation.T("arba"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 15,
                        Style = StyleKit.ContentLabelStyle(),
                        Margin = new Thickness(0, 0, 0, 10)
                    });

                output.Children.Add(more);
            });

            form.Children.Add(output);

            var scroll = new ScrollView
            {
                Content = form,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var remember = AppButton.LinkButton(
                Translation.T("Pamiršai slaptažodį?"),
                async (sender, args) =>
                {
                    // While offline, an alert is shown instead of opening the password-reminder
                    // web page.
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();

                        return;
                    }
                    await Navigation.PushAsync(new RemindPasswordWebPage());
                },
                null,
                GetType(),
                "Pamiršai slaptažodį?");

            var registerButton = AppButton.LinkButton(
                Translation.T("Registruokis"),
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new RegisterPage());

                    // The login page is removed after RegisterPage is pushed, so going back from
                    // registration skips the login screen.
                    Navigation.RemovePage(this);
                },
                null,
                GetType(),
                "Registruokis");

            // The old handler is detached first, so rebuilding the content does not leave two
            // handlers on the same password entry.
            _password.Completed -= _passwordCompleted;
            _passwordCompleted = (sender, e) =>
            {
                // ReSharper disable once AsyncVoidLambda
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    var label = submit.Text;

                    submit.IsEnabled = false;
                    submit.Text = Translation.T("Jungiamasi...");

                    await _AuthorizeHandler();

                    submit.IsEnabled = true;
                    submit.Text = label;
                });
            };
            _password.Completed += _passwordCompleted;

            var page = new StackLayout
            {
                Children =
                {
                    scroll,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = 20,
                        Spacing = 10,
                        Children =
                        {
                            remember,
                            registerButton
                        }
                    }
                }
            };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            // With debug logging enabled, the page is wrapped in DebugLogLayoutView instead of
            // being set as Content directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(page, GetType());

                return;
            }

            Content = page;
        }

        private async Task _AuthorizeHandler()
        {
            // An empty email or password shows a notice on the main thread and sends no request.
            if (string.IsNullOrEmpty(_email.Text) || string.IsNullOrEmpty(_password.Text))
            {
                // ReSharper disable once AsyncVoidLambda
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Notify(Translation.T("Užpildyk visus prisijungimo laukelius!"), Title);
                });

                return;
            }

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();

                return;
            }

            // The email is saved before the request, so it is prefilled next time even if this
            // login fails.
            PropertyStorage.AuthEmail = _email.Text;

            // On a failed login, AuthorizeCallback clears only the password field; the email is
            // kept.
            await Authorize(_email.Text, _password.Text, () =>
            {
                _password.Text = string.Empty;
            });
        }
    }
}
