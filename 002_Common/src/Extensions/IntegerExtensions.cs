/*
 * Formats a positive int as its digits; zero and negative values become an empty string.
 */
namespace Common.Extensions
{
    public static class IntegerExtensions
    {
        public static string GreaterThanZeroOrEmpty(this int value)
        {
            if (value <= 0)
                return string.Empty;

            return value.ToString();
        }
    }
}
