// Stand-in for the MediaManager package: the states of its player.
namespace MediaManager.Player
{
    public enum MediaPlayerState
    {
        Stopped,
        Loading,
        Buffering,
        Playing,
        Paused,
    }
}
