using Common.Models;

namespace Common.Helpers
{
    /// <summary>
    /// Sizes are given for a phone; on a tablet or desktop they grow by TabletScale.
    /// </summary>
    public static class ScaleHelper
    {
        private const double TabletScale = 1.5;

        public static double Scaled(int value)
        {
            return Scaled((double)value);
        }

        public static double Scaled(this double value)
        {
            return Settings.IsTabletOrDesktop ? value * TabletScale : value;
        }
    }
}
