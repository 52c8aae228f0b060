/*
 * Groups of user settings: login, notification and profile, numbered zero to two.
 */
namespace Common.Models
{
    public enum UserSettingsGroupType
    {
        LoginSettings = 0,
        NotificationSettings = 1,
        ProfileSettings = 2
    }
}
