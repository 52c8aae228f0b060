// Stand-in for the device's build of Xamarin.Essentials: WebAuthenticator and
// AppleSignInAuthenticator. The host has no browser to sign in with: it prints the address it
// would open and the sign-in ends as if the user closed the browser.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The values a sign-in returned, e.g. from the query and fragment of the callback address.
    /// </summary>
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult()
        {
        }

        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            foreach (var pair in properties)
            {
                Properties[pair.Key] = pair.Value;
            }
        }

        public WebAuthenticatorResult(Uri uri)
        {
            foreach (var part in (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split('&'))
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (pair[0].Length > 0)
                {
                    Properties[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty;
                }
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken => Properties.TryGetValue("access_token", out var value) ? value : null;
    }

    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.WriteLine($"[device] sign-in browser: {url.AbsoluteUri} (callback {callbackUrl.OriginalString})");
            return Task.FromCanceled<WebAuthenticatorResult>(new System.Threading.CancellationToken(true));
        }
    }

    /// <summary>
    /// Sign in with Apple is an iOS feature; on this Android-like device it is not supported.
    /// </summary>
    public static class AppleSignInAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Options options = null) =>
            throw new FeatureNotSupportedException("Sign in with Apple is not supported on this device.");

        public class Options
        {
        }
    }
}
