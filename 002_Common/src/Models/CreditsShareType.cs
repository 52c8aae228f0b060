/*
 * Credit share options whose numeric value equals the named percentage: 0, 25 or 30.
 */
namespace Common.Models
{
    public enum CreditsShareType
    {
        Percent0 = 0,
        Percent25 = 25,
        Percent30 = 30,
    }
}
