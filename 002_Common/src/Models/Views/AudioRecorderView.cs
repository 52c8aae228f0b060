/*
 * Builds a recording panel that switches between a preview row holding a microphone button and a
 * progress row holding cancel, a waveform with an elapsed-time label, and send. The microphone
 * button gets permission, starts `AudioRecorderManager` and calls `_DisplayActions(true)`, which
 * shows the progress row and starts the one-second timer and the animation. Each tick advances
 * `_duration`, enables send once `MinimumSeconds` is reached, and stops recording at 180 seconds.
 * Send stops the recorder and hands its file stream to the success callback. Cancel, app sleep or
 * removal from the parent return the panel to the preview row.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Service;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using MediaManager;
using SkiaSharp;

namespace Common.Models.Views
{
    public class AudioRecorderView : StackLayout
    {
        /// <summary>
        /// Send stays disabled until the elapsed time reaches this; it also sets the limit shown on
        /// the microphone button (1 * 180 = 180 seconds).
        /// </summary>
        public const int MinimumSeconds = 1;
        /// <summary>
        /// The colon is escaped for the TimeSpan custom format, so 75 seconds shows as "01:15".
        /// </summary>
        public const string Format = "mm\\:ss";

        private readonly View _layoutPreview;
        private readonly View _layoutProgress;
        private readonly Timer _timer;
        private readonly Label _label;
        private readonly SoundWaveView _animation;
        private readonly View _send;
        
        /// <summary>
        /// Elapsed recording time: the timer advances it, and `_Reset` and the send handler zero
        /// it.
        /// </summary>
        private TimeSpan _duration;

        /// <summary>
        /// When the view is detached, a forced reset stops the timer, the animation and any running
        /// recording.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
            {
                _DisplayActions(false, true);
            }
        }

        public AudioRecorderView(Action<Stream> successCallback, Action<string> errorCallback)
        {
            _label = new Label
            {
                Margin = new Thickness(20, 0),
                Style = StyleKit.ContentLabelStyle(),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            _animation = new SoundWaveView(new Size(15, 20), SKColors.White)
            {
                Margin = new Thickness(20, 0)
            };
            
            _duration = new TimeSpan(0, 0, 0, 0);
            
            // `_send` and `_timer` are still null here, which is why `_Reset` and `_StopTimer`
            // check for null; the forced reset still queues a stop of any active recording.
            _Reset(true);

            // Must be created before `_ProgressView` runs, because that grid places `_send` in its
            // third column.
            _send = _Send(successCallback, errorCallback);
            _label.Text = _duration.ToString(Format);

            // Example: the first tick makes `_duration` 1 s, which is at least `MinimumSeconds`,
            // so send is enabled; the 180th tick shows "03:00" and calls `_Timeout`.
            _timer = new Timer(TimeSpan.FromSeconds(1), () =>
            {
                _duration = _duration.Add(TimeSpan.FromSeconds(1));
                
                _send.IsEnabled = _duration.TotalSeconds >= MinimumSeconds;
                _label.Text = _duration.ToString(Format);

                // After a timeout the progress row stays visible and send stays enabled, so the
                // stored recording can still be sent or cancelled.
                if (_duration.TotalSeconds >= 180)
                {
                    _Timeout();
                }
            });

            Children.Add(_layoutPreview = _PreviewView(errorCallback));
            Children.Add(_layoutProgress = _ProgressView());

            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = StyleKit.SecondaryBackgroundColor;
            Padding = 25;

            // When the app goes to sleep, the panel returns to the preview row with a forced
            // reset, which also stops recording.
            Messaging.OnSleep(_ =>
            {
                _DisplayActions(false, true);
            }, null);
        }
        
        /// <summary>
        /// Runs on the main thread: it restarts the timer from a stopped state, stops any media
        /// playback, and then awaits the waveform animation.
        /// </summary>
        private void _Start()
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                _StopTimer();
                _StartTimer();

                if (CrossMediaManager.Current.IsPlaying())
                {
                    await CrossMediaManager.Current.Stop();
                }

                await _animation.PlayAnimation();
            }, nameof(_Start));
        }
        
        /// <summary>
        /// Zeroes the time, disables send and stops the timer. Only a forced reset also stops the
        /// animation and the recorder, queued asynchronously on the main thread. Non-forced callers
        /// have already awaited `_StopRecording`.
        /// </summary>
        private void _Reset(bool force = false)
        {
            _duration = new TimeSpan(0, 0, 0, 0);

            if (_send != null)
            {
                _send.IsEnabled = false;
            }
            
            _StopTimer();
            
            if (force)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _StopRecording();
                }, nameof(_Reset));
            }
        }
        
        /// <summary>
        /// Stops counting and recording, but leaves the visible layout and `_duration` unchanged.
        /// </summary>
        private void _Timeout()
        {
            _StopTimer();
            
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await _StopRecording();
            }, nameof(_Timeout));
        }
        
        /// <summary>
        /// Stops the animation first, and stops the recorder only if it reports recording. Calling
        /// it while idle therefore just stops the animation. Exceptions are swallowed.
        /// </summary>
        private async Task _StopRecording()
        {
            try
            {
                _animation.StopAnimation();
                
                if (AudioRecorderManager.Current.IsRecording)
                    await AudioRecorderManager.Current.StopRecording();
            }
            catch (Exception) {}
        }
        
        /// <summary>
        /// Switches back to the preview row before reading the recorder's file. A null or
        /// zero-length stream, or any exception, goes to the error callback instead of the success
        /// callback.
        /// </summary>
        private void _Callback(Action<Stream> successCallback, Action<string> errorCallback)
        {
            try
            {
                _DisplayActions(false, false);
                var stream = AudioRecorderManager.Current.GetAudioFileStream();

                if (stream == null || stream.Length.Equals(0))
                {
                    errorCallback?.Invoke(Translation.T("Nepavyko sukurti įrašo."));
                    
                    return;
                }

                // Rewinds a seekable stream so the consumer reads the recording from its first
                // byte.
                if (stream.CanSeek)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
                    
                successCallback?.Invoke(stream);
            }
            catch
            {
                errorCallback?.Invoke(Translation.T("Nepavyko sukurti įrašo."));
            }
        }
        
        /// <summary>
        /// true shows the progress row and starts recording UI only when the timer is not already
        /// running, so repeated calls don't restart the count. false shows the preview row, resets,
        /// and refreshes the label to "00:00".
        /// </summary>
        private void _DisplayActions(bool value, bool force = false)
        {
            _layoutPreview.IsVisible = !value;
            _layoutProgress.IsVisible = value;

            if (value)
            {
                if (!_timer.Running)
                {
                    _Start();
                }
            }
            else
            {
                _Reset(force);
                _label.Text = _duration.ToString(Format);
            }
        }
        
        private View _Send(Action<Stream> successCallback, Action<string> errorCallback)
        {
            var button = AppButton.Image("ico_send.png", async (sender, args) =>
            {
                // Checking and then clearing `IsEnabled` at once means a second tap during the
                // awaited stop is ignored.
                if (!_send.IsEnabled)
                    return;

                _send.IsEnabled = false;
                _StopTimer();

                // Resetting before stopping clears the label straight away; the timer is stopped
                // so it cannot enable send again before _Callback hides the progress row.
                _duration = new TimeSpan(0, 0, 0, 0);
                _label.Text = _duration.ToString(Format);

                await _StopRecording();

                _Callback(successCallback, errorCallback);
            }, 40, 40);

            // Starts disabled; the first timer tick enables it.
            button.IsEnabled = false;

            return button;
        }
        
        private void _StartTimer()
        {
            // Null while the constructor's initial `_Reset` runs, before the timer is assigned.
            if (_timer == null)
                return;
            
            if (!_timer.Running)
                _timer.Start();
        }
        
        private void _StopTimer()
        {
            if (_timer == null)
                return;

            if (_timer.Running)
                _timer.Stop();
        }

        private View _PreviewView(Action<string> errorCallback)
        {
            var grid = new Grid
            {
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                }
            };
            
            // MinimumSeconds * 180 gives 180 seconds, shown as "03:00", which matches the timer's
            // stop limit.
            var duration = new TimeSpan(0, 0, 0, MinimumSeconds * 180);

            var button = AppButton.ImageText("ico_mic_white.png", Translation.T("Įrašyti garsą iki") + " " + duration.ToString(Format),
                new Size(40, 40),
                async (sender, args) =>
                {
                    // The system prompt is shown only when the current status is not already
                    // granted.
                    var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
                    if (status != PermissionStatus.Granted)
                        status = await Permissions.RequestAsync<Permissions.Microphone>();
                    
                    if (status != PermissionStatus.Granted)
                    {
                        errorCallback?.Invoke(Translation.T("Veiksmas negalimas, nes nesuteiktos teisės."));
                        return;
                    }
                    
                    try 
                    {
                        // Clears any earlier recording session before a new one starts.
                        await _StopRecording();
                        await AudioRecorderManager.Current.StartRecording();
                    
                        _DisplayActions(true, false);
                    }
                    catch (Exception e)
                    {
                        await _StopRecording();
                        _DisplayActions(false, false);
                        
                        Reports.Exception(e);
                    }
                },
                StyleKit.DangerBackgroundColor,
                StyleKit.DangerTextColor);
            
            grid.Children.Add(button, 0, 0);

            return grid;
        }
        
        private View _ProgressView()
        {
            // Hidden at first; `_DisplayActions` toggles it opposite to the preview row.
            var grid = new Grid
            {
                IsVisible = false,
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = GridLength.Auto},
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                }
            };
 
            var cancelButton = AppButton.Image("ico_cancel.png", async (sender, args) =>
            {
                // The recorder is stopped here, so the non-forced reset that follows does not need
                // to stop it again.
                await _StopRecording();
                _DisplayActions(false, false);
            }, 20, 20);
            
            grid.Children.Add(cancelButton, 0, 0);
            grid.Children.Add(_ProgressAreaView(), 1, 0);
            grid.Children.Add(_send, 2, 0);

            return grid;
        }

        private View _ProgressAreaView()
        {
            // The star middle column pushes the waveform to the left edge and the time label to
            // the right.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = GridLength.Auto}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto}
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    {_animation, 0, 0},
                    {_label, 2 ,0}
                }
            };

            return new PancakeView
            {
                Padding = 5,
                BackgroundColor = Color.FromHex("#95a5a5"),
                CornerRadius = 15,
                Content = grid
            };
        }
    }
}
