namespace Common.Helpers
{
    /// <summary>
    /// Counterpart of IconBadgeHelper for the tab badges.
    /// </summary>
    public static class TabBadgeHelper
    {
        /// <summary>
        /// The count a tab badge shows for a server value: a missing or negative value is 0.
        /// </summary>
        public static int Normalize(int? value)
        {
            return value == null || value < 0 ? 0 : value.Value;
        }
    }
}
