/*
 * Outcomes of an album access check, numbered one to seven, so the default zero matches none.
 */
namespace Common.Models
{
    public enum AlbumPermissionType
    {
        Allowed = 1,
        NeedPermission = 2,
        RequestSent = 3,
        FriendsOnly = 4,
        OnlyMe = 5,
        NeedToPay = 6,
        RequestDenied = 7,
    }
}
