// Stand-in for the FFImageLoading package: where a CachedImage keeps what it downloaded.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        /// <summary>
        /// Downloads are kept in ImageService's memory cache.
        /// </summary>
        Memory,

        /// <summary>
        /// Every load downloads again.
        /// </summary>
        None,
    }
}
