/*
 * Shows a panel, hidden by default, that names a member and counts down a time span as hh:mm:ss,
 * with a button that runs the caller's action. The constructor builds the labels and the button.
 * Update shows or hides the panel, sets the member's name and restarts a one-second Timer that
 * lowers the shown time. Dispose only stops a timer that is running.
 */
using System;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class MemberLockViewModel : StackLayout, IDisposable
    {
        /// <summary>
        /// Backslashes escape the colons for TimeSpan custom formatting. hh is the hours component,
        /// so whole days are dropped: 1.02:00:00 shows as 02:00:00.
        /// </summary>
        private const string Format = "hh\\:mm\\:ss";
        
        /// <summary>
        /// Replaced on each Update that has a duration. The previous timer is stopped first.
        /// </summary>
        private Timer _timer;
        private readonly Label _label;
        private readonly Label _time;

        public void Dispose()
        {
            if (this._timer == null)
                return;

            if (_timer.Running)
                _timer.Stop();
        }

        public MemberLockViewModel(Action callback)
        {
            _label = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = StyleKit.ContentLabelStyle()
            };

            _time = new Label()
            {
                Text = new TimeSpan().ToString(Format),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = StyleKit.ContentLabelStyleH2(),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5)
            };

            Background = StyleKit.ContentBackgroundColor;
            Padding = new Thickness(10, 15);
            IsVisible = false;
            Spacing = 5;

            Children.Add(new StackLayout
            {
                Spacing = 0,

                Children =
                {
                    _label, new Label()
                    {
                        Text = Translation.T("Naujiems nariams pirmas 12 val. parašyti gali tik VIP nariai."),
                        HorizontalTextAlignment = TextAlignment.Center,
                        Style = StyleKit.ContentLabelStyle()
                    }
                }
            });

            Children.Add(new Label()
            {
                Text = Translation.T("Tapk VIP nariu, rašyk kitam nariui arba palauk dar:"),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = StyleKit.ContentLabelStyle()
            });

            Children.Add(_time);

            Children.Add(AppButton.Danger(Translation.T("Tapk VIP nariu!"), (s, e) =>
            {
                callback?.Invoke();
            }));
        }

        public void Update(MemberListItem member, TimeSpan? duration)
        {
            // A null duration hides the panel and leaves the time text and any running timer
            // untouched. The name is still updated when member is non-null.
            IsVisible = duration != null;

            if (member != null)
                _label.Text = string.Format(Translation.T("{0} yra nauja narė."), member.Name);
            
            if (duration == null)
                return;

            // time is captured by the timer callback and changed in place, so each tick counts
            // down from the value left by the previous tick.
            var time = (TimeSpan)duration;

            _time.Text = time.ToString(Format);

            // Stopping the previous timer keeps two countdowns from writing to the same label.
            if (_timer != null && _timer.Running)
                _timer.Stop();
            _timer = new Timer(TimeSpan.FromSeconds(1), () =>
            {
                // Example: starting from 00:00:03, the ticks show 00:00:02 and then 00:00:01. The
                // third tick reaches zero and stops the timer before the text is written.
                time = time.Add(new TimeSpan(0, 0, 0, -1));

                if (time.Equals(new TimeSpan(0, 0, 0, 0)))
                {
                    if (_timer.Running)
                        _timer.Stop();
                    
                    return;
                }

                _time.Text = time.ToString(Format);
            });
            if (!_timer.Running)
                _timer.Start();
        }
    }
}
