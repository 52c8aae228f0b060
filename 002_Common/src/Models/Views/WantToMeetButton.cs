using System;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// Round "want to meet" button of the profile. It turns blue once the member has been invited
    /// to the game; what a tap does is left to the handler.
    /// </summary>
    public class WantToMeetButton : AppImage
    {
        private const int Size = 70;
        private const string Icon = "ico_cafe_circle_white.png";
        private const string IconActive = "ico_cafe_circle_blue.png";

        private bool _isActive;

        /// <summary>
        /// True once the member has been voted for, which switches the icon to its blue variant.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                Source = value ? IconActive : Icon;
            }
        }

        /// <summary>
        /// True when the member has already voted for the current user, so a vote makes a match.
        /// </summary>
        public bool IsUserVotedForMe { get; set; }

        public WantToMeetButton(EventHandler handler)
        {
            AutomationId = "WantToMeetButton";
            Source = Icon;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            WidthRequest = Helpers.ScaleHelper.Scaled(Size);
            HeightRequest = Helpers.ScaleHelper.Scaled(Size);

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() => { handler?.Invoke(this, EventArgs.Empty); });
                })
            });
        }
    }
}
