/*
 * Friendship states numbered zero to three, None being the default of an unset value.
 */
namespace Common.Models
{
    public enum FriendshipStatus
    {
        None = 0,
        Pending = 1,
        Active = 2,
        Denied = 3
    }
}
