/*
 * Runs a web sign-in from a URL to a callback URL and returns the Xamarin.Essentials result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Common.Services
{
    public interface IWebAuthenticator
    {
        Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl);
    }
}
