/*
 * Block reasons, numbered one to six plus a separate range from 601 to 605; a cast integer in the
 * gap between them matches no member.
 */
namespace Common.Models
{
    public enum BLockReason
    {
        Sex = 1,
        Abuses = 2,
        Advertisement = 3,
        Other = 4,
        Scam = 5,
        Fake = 6,
        InappropriateProfile = 601,
        InappropriatePhoto =602,
        InappropriateDescription =603,
        InappropriateMessages = 604,
        InappropriateOfflineBehaviour = 605
    }
}
