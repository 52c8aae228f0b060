// Stand-in for the MediaManager package: the shared audio player. There is no sound here, but the
// player keeps its real states: Play(url) goes Loading → Playing at position 0, the position then
// moves on once a second (times Speed) and the player stops by itself at the end; Stop() →
// Stopped. StateChanged and PositionChanged are raised on each change, from the player's thread.
// An item lasts the number of seconds in the HOST_AUDIO_SECONDS environment variable (read at
// each Play), 10 when it is unset.
using System;
using System.Threading;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Notifications;
using MediaManager.Playback;
using MediaManager.Player;
using MediaManager.Queue;
using MediaManager.Volume;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        /// <summary>
        /// Environment variable with the length, in seconds, of every item played.
        /// </summary>
        public const string DurationVariable = "HOST_AUDIO_SECONDS";

        private const int DefaultDurationSeconds = 10;

        public static IMediaManager Current { get; } = new MediaManagerImplementation();

        private class MediaManagerImplementation : IMediaManager
        {
            private static readonly TimeSpan Tick = TimeSpan.FromSeconds(1);

            private readonly object _lock = new object();
            private readonly MediaQueue _queue = new MediaQueue();
            private Timer _timer;

            public event EventHandler<StateChangedEventArgs> StateChanged;

            public event EventHandler<PositionChangedEventArgs> PositionChanged;

            public IVolumeManager Volume { get; } = new VolumeManager();

            public INotificationManager Notification { get; } = new NotificationManager();

            public IMediaQueue Queue => _queue;

            public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;

            public TimeSpan Position { get; private set; }

            public TimeSpan Duration { get; private set; }

            public float Speed { get; set; } = 1.0f;

            public Task<IMediaItem> Play(string uri)
            {
                var item = new MediaItem(uri);

                lock (_lock)
                {
                    _timer?.Dispose();
                    _timer = null;
                    _queue.Current = item;
                    Position = TimeSpan.Zero;
                    Duration = TimeSpan.FromSeconds(_DurationSeconds());
                }

                _SetState(MediaPlayerState.Loading);
                _SetState(MediaPlayerState.Playing);
                PositionChanged?.Invoke(this, new PositionChangedEventArgs(TimeSpan.Zero));

                lock (_lock)
                {
                    if (State == MediaPlayerState.Playing && _queue.Current == item)
                        _timer = new Timer(_ => _OnTick(item), null, Tick, Tick);
                }

                return Task.FromResult<IMediaItem>(item);
            }

            public Task Stop()
            {
                lock (_lock)
                {
                    _timer?.Dispose();
                    _timer = null;
                    Position = TimeSpan.Zero;
                }

                _SetState(MediaPlayerState.Stopped);

                return Task.CompletedTask;
            }

            public bool IsPlaying()
            {
                return State == MediaPlayerState.Playing;
            }

            private void _OnTick(IMediaItem item)
            {
                TimeSpan position;
                bool ended;

                lock (_lock)
                {
                    if (State != MediaPlayerState.Playing || _queue.Current != item)
                        return;

                    position = Position + TimeSpan.FromTicks((long) (Tick.Ticks * Speed));
                    ended = position >= Duration;
                    Position = ended ? Duration : position;
                    position = Position;
                }

                PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));

                if (ended)
                    Stop();
            }

            private void _SetState(MediaPlayerState state)
            {
                lock (_lock)
                {
                    if (State == state)
                        return;

                    State = state;
                }

                StateChanged?.Invoke(this, new StateChangedEventArgs(state));
            }

            private static int _DurationSeconds()
            {
                var value = Environment.GetEnvironmentVariable(DurationVariable);

                return int.TryParse(value, out var seconds) && seconds > 0 ? seconds : DefaultDurationSeconds;
            }
        }
    }
}
