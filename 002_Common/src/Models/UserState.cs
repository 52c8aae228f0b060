/*
 * Account states numbered zero to six, with New as the default value.
 */
namespace Common.Models
{
    public enum UserState
    {
        New = 0,
        Active = 1,
        Deleted = 2,
        Basic = 3,
        Anonymous = 4,
        PureFlirt = 5,
        Unconfirmed = 6
    }
}
