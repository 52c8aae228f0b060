// Stand-in for the MediaManager package: the shared audio player.
using System;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Notifications;
using MediaManager.Playback;
using MediaManager.Player;
using MediaManager.Queue;
using MediaManager.Volume;

namespace MediaManager
{
    public interface IMediaManager
    {
        event EventHandler<StateChangedEventArgs> StateChanged;

        event EventHandler<PositionChangedEventArgs> PositionChanged;

        IVolumeManager Volume { get; }

        INotificationManager Notification { get; }

        IMediaQueue Queue { get; }

        MediaPlayerState State { get; }

        TimeSpan Position { get; }

        TimeSpan Duration { get; }

        float Speed { get; set; }

        /// <summary>
        /// Plays the URL from its start, stopping what played before.
        /// </summary>
        Task<IMediaItem> Play(string uri);

        Task Stop();

        bool IsPlaying();
    }
}
