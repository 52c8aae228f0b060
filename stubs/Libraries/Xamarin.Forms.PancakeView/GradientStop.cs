// Stand-in for the Xamarin.Forms.PancakeView package: the stops of a PancakeView's background
// gradient (callers name them qualified: Xamarin.Forms has types of the same names).
using System.Collections.ObjectModel;

namespace Xamarin.Forms.PancakeView
{
    public class GradientStop
    {
        public Color Color { get; set; }

        /// <summary>
        /// Position along the gradient, from 0 (start point) to 1 (end point).
        /// </summary>
        public float Offset { get; set; }
    }

    public class GradientStopCollection : Collection<GradientStop>
    {
    }
}
