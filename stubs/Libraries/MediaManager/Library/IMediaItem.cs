// Stand-in for the MediaManager package: an item the player plays.
namespace MediaManager.Library
{
    public interface IMediaItem
    {
        string MediaUri { get; }
    }

    internal class MediaItem : IMediaItem
    {
        public MediaItem(string mediaUri)
        {
            MediaUri = mediaUri;
        }

        public string MediaUri { get; }
    }
}
