/*
 * Gender values where Any is zero, so an unset field reads as Any.
 */
namespace Common.Models
{
    public enum Gender
    {
        Any = 0,
        Female = 1,
        Male = 2
    }
}
