/*
 * Builds the social sign-in buttons for guest pages and runs both sign-in paths, email/password
 * and Facebook/Google token, through one shared result handler. AppendSocialLayout picks which
 * providers to show (a server-side configuration on iOS, both elsewhere) and wires each button to
 * a handler that gets a provider token, posts it to the server and then schedules the caller's
 * success callback. Authorize and _AuthorizeToken check connectivity, call AuthModel and hand the
 * result to AuthorizeCallback, which decides between an error notice, a registration page and the
 * main page. Network errors open the bad-response page, cancellations are swallowed and any other
 * exception is reported.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Guest
{
    internal class BasePage : BaseContentPage
    {
        protected async Task AppendSocialLayout(StackLayout output, Action successCallback, Action failedCallback, string facebookLabel = null, string googleLabel = null)
        {
            if (string.IsNullOrEmpty(facebookLabel))
            {
                facebookLabel = Translation.T("Tęsti su Facebook");
            }

            if (string.IsNullOrEmpty(googleLabel))
            {
                googleLabel = Translation.T("Tęsti su Google");
            }

            // Null here means no social buttons are added at all, and the method returns before
            // creating either button.
            SocialConfigurationItem? helper;

            // Only iOS asks the server which providers to offer; every other platform shows both
            // Facebook and Google.
            if (Device.RuntimePlatform == Device.iOS)
            {
                helper = await InstallationModel.SocialConfiguration();
            }
            else
            {
                helper = new SocialConfigurationItem { Facebook = true, Google = true };
            }

            if (helper == null)
            {
                return;
            }

            var facebook = AppButton.Facebook(
                facebookLabel,
                async (sender, args) =>
                {
                    // The preloader is shown before the token request so the user sees progress
                    // while the provider flow runs.
                    PreloaderPage();

                    await _EventHandlerFacebook(successCallback, failedCallback);
                },
                15,
                "LoginFormFacebookButton",
                GetType(),
                "Prisijungti su Facebook");

            var google = AppButton.Google(
                googleLabel,
                async (sender, args) =>
                {
                    PreloaderPage();

                    await _EventHandlerGoogle(successCallback, failedCallback);

                    successCallback?.Invoke();
                },
                15,
                "LoginFormGoogleButton",
                GetType(),
                "Prisijungti su Google");

            // Google is added before Facebook, so Google appears first whatever order the buttons
            // were created in; a provider flagged false is simply left out of the layout.
            if (helper.Google)
            {
                output.Children.Add(google);
            }

            if (helper.Facebook)
            {
                output.Children.Add(facebook);
            }
        }

        /// <summary>
        /// Posts to the main thread and waits one second before running the callback, so the
        /// callback fires after AuthorizeCallback has finished any navigation; a null callback is
        /// skipped.
        /// </summary>
        private static void _SuccessCallback(Action callback)
        {
            // ReSharper disable once AsyncVoidLambda
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await ExtendedTask.Delay(1000);

                callback?.Invoke();
            });
        }

        /// <summary>
        /// GoogleTokenAsync gets the provider token; on success the token is sent to the server and
        /// the success callback is scheduled, otherwise failedCallback is handed to
        /// GoogleTokenAsync.
        /// </summary>
        private async Task _EventHandlerGoogle(Action successCallback, Action failedCallback)
        {
            await GoogleTokenAsync(
                async token =>
                {
                    await _AuthorizeToken(OAuthProviderType.Google, token);

                    _SuccessCallback(successCallback);
                },
                failedCallback);
        }

        private async Task _EventHandlerFacebook(Action successCallback, Action failedCallback)
        {
            await FacebookTokenAsync(
                async token =>
                {
                    await _AuthorizeToken(OAuthProviderType.Facebook, token);

                    _SuccessCallback(successCallback);
                },
                failedCallback);
        }

        /// <summary>
        /// A null result is treated as a connection failure. A successful result first registers
        /// the device push token if one is stored. An email login (oauth None) by an unconfirmed
        /// user gets a notice and stays put, while OAuth logins skip that check. A Basic user is
        /// sent to RegisterWebPage with result.Ident. Anyone else has their age stored, the app
        /// connects and the main page is shown.
        /// </summary>
        protected async Task AuthorizeCallback(AuthResult? result, Action? failedCallback = null, OAuthProviderType oauth = OAuthProviderType.None)
        {
            if (result == null)
            {
                await Notify(Translation.T("Ryšio klaida. Bandykite dar kartą"), Title);

                return;
            }

            if (result.Successful)
            {
                if (!string.IsNullOrEmpty(DeviceTokenModel.Token))
                {
                    await InstallationModel.Token();
                }

                if (oauth == OAuthProviderType.None && result.UserState == UserState.Unconfirmed)
                {
                    await Notify(Translation.T("Norėdamas prisijungti, patvirtink savo el. pašto adresą. Laišką su patvirtinimo nuoroda išsiuntėme tavo nurodytu el. paštu."), Title);

                    return;
                }

                if (result.UserState == UserState.Basic)
                {
                    await Navigation.PushAsync(new RegisterWebPage(result.Ident, false));

                    return;
                }

                // The age is stored before App.Connect and DisplayMainPage, so both can read it.
                PropertyStorage.Age = result.Age;

                App.Connect();

                await App.Instance.DisplayMainPage();
            }
            else
            {
                // failedCallback runs before the notice, so the caller can reset its form, such as
                // clearing the password, while the message is on screen.
                failedCallback?.Invoke();

                await Notify(Translation.T(result.Description), Title);
            }
        }

        /// <summary>
        /// The connectivity check comes first, so an offline device gets the no-internet page and
        /// no request is sent.
        /// </summary>
        protected async Task Authorize(string email, string password, Action? failedCallback = null)
        {
            try
            {
                if (!Connectivity.IsConnected)
                {
                    NoInternetPage();

                    return;
                }

                var result = await AuthModel.Login(email, password);

                await AuthorizeCallback(result, failedCallback);
            }
            catch (WebException e)
            {
                BadResponsePage(e);
            }
            catch (HttpRequestException e)
            {
                BadResponsePage(e);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Reports.Exception(e);
            }
        }

        private async Task _AuthorizeToken(OAuthProviderType provider, string token)
        {
            try
            {
                if (!Connectivity.IsConnected)
                {
                    NoInternetPage();

                    return;
                }

                // The token is sent to the endpoint that matches the provider; any other provider
                // value makes no request and returns without a callback.
                if (provider == OAuthProviderType.Facebook)
                {
                    var result = await AuthModel.FacebookToken(token);

                    // No failedCallback is passed on the token path, so a failed OAuth login only
                    // shows the server's description.
                    await AuthorizeCallback(result, null, OAuthProviderType.Facebook);

                    return;
                }

                if (provider == OAuthProviderType.Google)
                {
                    var result = await AuthModel.GoogleToken(token);

                    await AuthorizeCallback(result, null, OAuthProviderType.Google);
                }
            }
            catch (WebException e)
            {
                BadResponsePage(e);
            }
            catch (HttpRequestException e)
            {
                BadResponsePage(e);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Reports.Exception(e);
            }
        }
    }
}
