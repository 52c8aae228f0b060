// Stand-in for the MediaManager package: the player's queue.
using MediaManager.Library;

namespace MediaManager.Queue
{
    public interface IMediaQueue
    {
        /// <summary>
        /// The item last played, or null.
        /// </summary>
        IMediaItem Current { get; }
    }

    internal class MediaQueue : IMediaQueue
    {
        public IMediaItem Current { get; set; }
    }
}
