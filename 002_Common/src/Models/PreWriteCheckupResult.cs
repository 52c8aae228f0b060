/*
 * Result codes of a check before writing a message; zero means CanWrite, and values one to seven
 * each name a different outcome.
 */
namespace Common.Models
{
    public enum PreWriteCheckupResult
    {
        CanWrite = 0,
        DontWillingToCommunicate = 1,
        PhotoRequired = 2,
        UnconfirmedEmail = 3,
        VipRequired = 4,
        BlockedByVipFilter = 5,
        RestrictedGenderOrAge = 6,
        IncompleteProfile = 7,
    }
}
