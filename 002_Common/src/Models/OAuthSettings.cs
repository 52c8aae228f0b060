/*
 * Holds the provider type, client id, scope and redirect URL for one OAuth sign-in, fixed at
 * construction because the setters are private.
 */
namespace Common.Models
{
    public class OAuthSettings
    {
        public OAuthSettings(OAuthProviderType provider, string clientId, string scope, string redirectUrl)
        {
            Provider = provider;
            ClientId = clientId;
            Scope = scope;
            RedirectUrl = redirectUrl;
        }

        public OAuthProviderType Provider { get; private set; }

        public string ClientId { get; private set; }

        public string Scope { get; private set; }

        public string RedirectUrl { get; private set; }
    }
}
