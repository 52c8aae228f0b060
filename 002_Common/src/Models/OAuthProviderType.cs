/*
 * OAuth login providers: None as zero, Facebook as one and Google as two.
 */
namespace Common.Models
{
    public enum OAuthProviderType
    {
        None = 0,
        Facebook = 1,
        Google = 2
    }
}
