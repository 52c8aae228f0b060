/*
 * Shows a one-row audio control for a single URL on the app-wide media player: a play or pause
 * image button, a loading spinner, a progress bar and a label with the remaining time. Tapping the
 * button plays or stops that URL. Player state and position events come back through a relay that
 * holds the view only weakly. Each event is handled on the main thread and drives the display only
 * while the player's current item is this view's URL; otherwise the view shows the stopped look,
 * so several views can share one player.
 */
using MediaManager;
using MediaManager.Playback;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using Common.Helpers;
using Xamarin.Essentials;
using MediaManager.Player;
using PositionChangedEventArgs = MediaManager.Playback.PositionChangedEventArgs;

namespace Common.Models.Views
{
	public class AudioPlayerView : MR.Gestures.Grid
	{
        /// <summary>
        /// Backslashes escape the colons, as TimeSpan custom formats require. The hour form is used
        /// only for durations with an hours component.
        /// </summary>
        private const string FormatMinute = @"mm\:ss";
        private const string FormatHour = @"hh\:mm\:ss";
        private const string IconPlay = "ico_play.png";
        private const string IconPause = "ico_pause.png";
        /// <summary>
        /// Sets the button's width and height and the spinner's width.
        /// </summary>
        private const int Size = 20;

        private readonly IMediaManager _player;

        private readonly ProgressBar _progress;
        private readonly ActivityIndicator _activityIndicator;
        private readonly Label _label;
        private readonly AppImage _button;
        private readonly string _url;

        public AudioPlayerView(string url, Action longPressedCallback, Action doubleClickCallback, Color color)
        {
            _progress = new ProgressBar { WidthRequest = 200, ProgressColor = StyleKit.DangerBackgroundColor, VerticalOptions = LayoutOptions.CenterAndExpand };
            _activityIndicator = new ActivityIndicator { Color = StyleKit.ContentTextColor, VerticalOptions = LayoutOptions.CenterAndExpand, IsVisible = false, WidthRequest = Size, Margin = 0 };
            _label = new Label { Style = StyleKit.ContentLabelStyleH5(), VerticalTextAlignment = TextAlignment.Center };
            _url = url;

            // The player is a single shared instance, so other views and code can change what it
            // plays.
            _player = CrossMediaManager.Current;

            // If the player, its Volume or its Notification is missing, construction stops here:
            // no button, no event wiring and no children are added.
            if (_player == null)
            {
                return;
            }
            
            if (_player.Volume == null)
            {
                return;
            }
            
            if (_player.Notification == null)
            {
                return;
            }
            
            _player.Notification.Enabled = false;
            // The relay is not stored; the player's event subscriptions keep it alive. Its weak
            // reference still lets this view be collected, after which the next player event
            // detaches the relay.
            new PlayerEventRelay(_player, this);

            _button = AppButton.Image(IconPlay, _ButtonEventHandler, Size, Size, "ImageButton");

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the progress track gets an explicit background that follows dark mode.
                _progress.BackgroundColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.White.Background : ColorPalette.Grey.Background;
            }
            
            if (longPressedCallback != null)
            {
                LongPressing += (sender, args) =>
                {
                    longPressedCallback();
                };
            }

            if (doubleClickCallback != null)
            {
                DoubleTapped += (sender, args) =>
                {
                    doubleClickCallback();
                };
            }
            
            // The columns hold, in order, the button, the spinner, the progress bar taking the
            // remaining width, and the time label.
            HorizontalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = 22;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            Children.Add(_button, 0, 0);
            Children.Add(_activityIndicator, 1, 0);
            Children.Add(_progress, 2, 0);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Menlo is a fixed-width font, so each digit of the countdown takes the same
                // width.
                _label.FontFamily = "Menlo-Regular";
            }
            
            _activityIndicator.Color = color;
            _label.TextColor = color;
            Children.Add(_label, 3, 0);
		}
        
        private void _OnStateChanged(StateChangedEventArgs e)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                // Another URL, or nothing, is current on the shared player, so this view shows the
                // stopped look.
                if (!_url.Equals(_player.Queue?.Current?.MediaUri))
                {
                    _Update(state: MediaPlayerState.Stopped);
                }
                else
                {
                    _Update(state: e.State, position: _player.Position);
                }
            });
        }

        private void _OnPositionChanged(PositionChangedEventArgs e)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (!_url.Equals(_player.Queue?.Current?.MediaUri))
                {
                    _Update(state: MediaPlayerState.Stopped);
                }
                else
                {
                    // Position events carry no state, so the player's current State is read
                    // instead.
                    _Update(state: _player.State, position: e.Position);
                }
            });
        }

        /// <summary>
        /// Forwards shared player events to a view held weakly, and detaches once the view is gone.
        /// </summary>
        private sealed class PlayerEventRelay
        {
            private readonly IMediaManager _player;
            private readonly WeakReference<AudioPlayerView> _view;

            public PlayerEventRelay(IMediaManager player, AudioPlayerView view)
            {
                _player = player;
                _view = new WeakReference<AudioPlayerView>(view);
                _player.StateChanged += OnStateChanged;
                _player.PositionChanged += OnPositionChanged;
            }

            private void OnStateChanged(object sender, StateChangedEventArgs e)
            {
                if (_view.TryGetTarget(out var view))
                {
                    view._OnStateChanged(e);
                }
                else
                {
                    // The view has been collected, so the relay unsubscribes itself from the
                    // player.
                    Detach();
                }
            }

            private void OnPositionChanged(object sender, PositionChangedEventArgs e)
            {
                if (_view.TryGetTarget(out var view))
                {
                    view._OnPositionChanged(e);
                }
                else
                {
                    Detach();
                }
            }

            private void Detach()
            {
                // Removing both handlers drops the player's references to this relay.
                _player.StateChanged -= OnStateChanged;
                _player.PositionChanged -= OnPositionChanged;
            }
        }

        /// <summary>
        /// This is an async void handler for the button. An empty URL does nothing. If this URL is
        /// already current, the tap toggles between stop and play; a different URL stops whatever
        /// is playing before this one starts.
        /// </summary>
        private async void _ButtonEventHandler(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(_url))
            {
                return;
            }
            
            // Showing Buffering first hides the button, starts the spinner and resets the progress
            // until player events report the real state.
            _Update(state: MediaPlayerState.Buffering);

            if (_url.Equals(_player.Queue?.Current?.MediaUri))
            {
                if (_player.IsPlaying())
                {
                    await _Stop();
                }
                else
                {
                    await _Play();
                }

                return;
            }

            if (_player.IsPlaying())
            {
                await _Stop();
            }

            await _Play();
        }

        private async Task _Play()
        {
            // Speed is set back to 1.0 before every play of this URL.
            _player.Speed = 1.0f;
            await _player.Play(_url);
        }
        
        private async Task _Stop()
        {
            await _player.Stop();
        }

        private void _Update(MediaPlayerState state, TimeSpan? position = null)
        {
            _UpdateButton(state);
            _UpdateActivityIndicator(state);

            // Without a position, the progress bar and label are reset.
            if (position == null)
            {
                _UpdateProgress();
            }
            else
            {
                _UpdateProgress(state, position.Value);
            }
        }

        private void _UpdateButton(MediaPlayerState state)
        {
            // Playing shows the pause icon, Stopped and Paused show the play icon, and any other
            // state hides the button while the spinner covers loading.
            switch (state)
            {
                case MediaPlayerState.Playing:
                    _button.IsVisible = true;
                    _button.Source = IconPause;
                    break;
                
                case MediaPlayerState.Stopped:
                case MediaPlayerState.Paused:
                    _button.IsVisible = true;
                    _button.Source = IconPlay;
                    break;
                
                default:
                    _button.IsVisible = false;
                    break;
            }
        }

        private void _UpdateActivityIndicator(MediaPlayerState state)
        {
            switch (state)
            {
                case MediaPlayerState.Loading:
                case MediaPlayerState.Buffering:
                    _activityIndicator.IsVisible = true;
                    _activityIndicator.IsRunning = true;
                    break;
                
                default:
                    _activityIndicator.IsVisible = false;
                    _activityIndicator.IsRunning = false;
                    break;
            }
        }

        private void _UpdateProgress(MediaPlayerState state, TimeSpan position)
        {
            // The view shows progress only while playing; every other state resets it.
            if (state == MediaPlayerState.Playing)
            {
                var duration = _player.Duration;
                
                var format = FormatHour;
                // Hours is only the hours component, so a duration of 45 minutes uses mm:ss and
                // one of 1 hour 10 minutes uses hh:mm:ss.
                if (duration.Hours <= 0)
                {
                    format = FormatMinute;
                }

                var div = new TimeSpan(0, 0,0,0);
                
                // Subtracting the zero TimeSpan div changes nothing, so this is position over
                // duration: 1:30 played of 6:00 gives 0.25.
                var elapsedPercents = (position - div).TotalHours / (duration - div).TotalHours;
                // The label counts down, so in that example it shows 04:30.
                var remainingTime = (duration - position).ToString(format);

                _progress.Progress = elapsedPercents;
                _label.Text = remainingTime;
                _label.IsVisible = true;
            }
            else
            {
                _UpdateProgress();
            }
        }

        private void _UpdateProgress()
        {
            // Resets to an empty bar and a hidden label.
            _progress.Progress = 0;
            _label.Text = null;
            _label.IsVisible = false;
        }
    }
}
