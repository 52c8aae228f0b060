// Stand-in for the FFImageLoading package: what a load reports about the image it read.
namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        /// <summary>
        /// Pixel width of the image as decoded, before any down-sampling.
        /// </summary>
        public int OriginalWidth { get; internal set; }

        /// <summary>
        /// Pixel height of the image as decoded, before any down-sampling.
        /// </summary>
        public int OriginalHeight { get; internal set; }
    }
}
