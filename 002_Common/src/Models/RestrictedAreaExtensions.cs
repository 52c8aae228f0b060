/*
 * Tests flag overlap: IsRestricted is true when the two values share any set bit, and
 * IsNotRestricted when they share none.
 */
namespace Common.Models
{
    public static class RestrictedAreaExtensions
    {
        public static bool IsRestricted(this RestrictedArea restrictions, RestrictedArea area)
        {
            return (restrictions & area) != 0;
        }

        public static bool IsNotRestricted(this RestrictedArea restrictions, RestrictedArea area)
        {
            return (restrictions & area) == 0;
        }
    }
}
