// Stands in for the Android head's IWebAuthenticator (a browser sign-in that returns to the app):
// it prints the address it would open, and the user closes it, as Essentials reports a closed
// browser (TaskCanceledException).
using System;
using System.Threading.Tasks;
using Common.Services;
using Xamarin.Essentials;

namespace Host.Services
{
    public class WebAuthenticator : IWebAuthenticator
    {
        public Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.WriteLine($"host: sign in at {url} (back to {callbackUrl})");
            return Task.FromException<WebAuthenticatorResult>(new TaskCanceledException("The browser was closed."));
        }
    }
}
