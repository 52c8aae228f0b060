/*
 * VIP banner states where Hidden is zero, followed by First and Second.
 */
namespace Common.Models
{
    public enum MessagesVipBanner
    {
        Hidden = 0,
        First = 1,
        Second = 2,
    }
}
