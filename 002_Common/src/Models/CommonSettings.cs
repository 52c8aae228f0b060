namespace Common.Models
{
    /// <summary>
    /// Shared layout values.
    /// </summary>
    public static class CommonSettings
    {
        /// <summary>
        /// The largest corner radius of the style kit, for the rounded popup buttons.
        /// </summary>
        public const int MaxCornerRadius = StyleKit.BigPhotoCornerRadius;
    }
}
