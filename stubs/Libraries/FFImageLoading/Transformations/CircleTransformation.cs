// Stand-in for the FFImageLoading package: the circle crop of a CachedImage, with an optional
// border. Nothing draws the bitmap here, so it holds its settings only.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public CircleTransformation() : this(0d, null)
        {
        }

        /// <param name="borderSize">Border width.</param>
        /// <param name="borderHexColor">Border colour as "#AARRGGBB".</param>
        public CircleTransformation(double borderSize, string borderHexColor)
        {
            BorderSize = borderSize;
            BorderHexColor = borderHexColor;
        }

        public double BorderSize { get; }

        public string BorderHexColor { get; }
    }
}
