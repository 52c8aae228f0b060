/*
 * Individual VIP settings numbered zero to nine without gaps, with LastLoginTime as the default
 * value of an unset field.
 */
namespace Common.Models
{
    public enum VipSettingsType
    {
        LastLoginTime = 0,
        Dates = 1,
        Voting = 2,
        TopInLists = 3,
        InvisibleProfileInLists = 4,
        Statistics = 5,
        InvisibleBrowse = 6,
        Filter = 7,
        InvisibleOnlineStatus = 8,
        HideVipStatus = 9,
    }
}
