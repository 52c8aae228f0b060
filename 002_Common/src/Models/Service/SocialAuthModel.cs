/*
 * Obtains an access token from Apple, Facebook or Google sign-in. The three public methods pass a
 * provider name to one shared routine. That routine uses native Apple sign-in on iOS 13 and later;
 * otherwise it opens a web authentication flow, through Xamarin.Essentials on iOS and through an
 * IWebAuthenticator service resolved from DependencyService elsewhere.
 */
using Common.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace Common.Models.Service
{
    public static class SocialAuthModel
    {
        /// <summary>
        /// The provider names are compared in _AuthAsync and also lowercased to form the last
        /// segment of the login URL.
        /// </summary>
        private const string Apple = "Apple";
        private const string Facebook = "Facebook";
        private const string Google = "Google";

        public static async Task<string> AppleTokenAsync(Action<string> callback) =>
            await _AuthAsync(Apple, callback);
        public static async Task<string> FacebookTokenAsync(Action<string> callback) =>
            await _AuthAsync(Facebook, callback);
        /// <summary>
        /// The callback is optional here, so Google failures can be silently turned into a null
        /// token.
        /// </summary>
        public static async Task<string> GoogleTokenAsync(Action<string> callback = null) =>
            await _AuthAsync(Google, callback);

        private static async Task<string> _AuthAsync(string name, Action<string> callback) {
            WebAuthenticatorResult result;
            try {
                // Apple on an older iOS or on another platform does not return here; it falls
                // through to the web flow like the other providers.
                if (name.Equals(Apple) && DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 13) {
                    result = await AppleSignInAuthenticator.AuthenticateAsync();
                }
                else {
                    // The second Uri is the callback address the authenticator waits for to finish
                    // the flow.
                    Uri url = new Uri(_Url(name)), file = new Uri("dr://");
                    // Xamarin.Forms reports the platform name as a string, and only "iOS" uses the
                    // Essentials WebAuthenticator directly.
                    if (Xamarin.Forms.Device.RuntimePlatform == "iOS") {
                        result = await WebAuthenticator.AuthenticateAsync(url, file);
                    }
                    else {
                        result = await Xamarin.Forms.DependencyService
                            .Get<Common.Services.IWebAuthenticator>()
                            .AuthenticateAsync(url, file);
                    }
                }
                // A null result yields a null token.
                return result?.AccessToken;
            }
            catch (Exception ex) {
                // Any failure, including a cancelled sign-in, reaches the caller only through the
                // optional callback with the exception message, and the method returns null.
                callback?.Invoke(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// TrimEnd removes the trailing slash so that exactly one slash separates the base and the
        /// provider; for example, "Google" ends the URL with "/google".
        /// </summary>
        private static string _Url(string name) =>
            $"{StringHelpers.FixSchema("//account.example/externalapplogin/", "https").TrimEnd('/')}/{name.ToLower()}";
    }
}
