/*
 * Member presence states numbered zero to two, with Offline as the default.
 */
namespace Common.Models
{
    public enum MemberStatusType
    {
        Offline = 0,
        Active = 1,
        Sleeping = 2
    }
}
