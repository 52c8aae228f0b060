/*
 * Names where an ad banner is placed, numbered from one, so the default zero matches no member.
 */
namespace Common.Models
{
    public enum AdBannerSourceType
    {
        Member = 1,
        Thread = 2,
        ThreadMessage = 3
    }
}
