/*
 * VIP settings groups: profile in list, profile stats and messages, numbered zero to two.
 */
namespace Common.Models
{
    public enum VipSettingsGroupType
    {
        ProfileInList = 0,
        ProfileStats = 1,
        Messages = 2
    }
}
