// Stand-in for the FFImageLoading package: a transformation applied to a CachedImage's bitmap.
// Nothing draws the bitmap here, so a transformation only holds its settings.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
