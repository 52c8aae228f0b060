/*
 * Circular message button sized from Size through ScaleHelper.Scaled, with its icon picked by dark
 * mode; it stays hidden until a tap callback is set and Enabled(true) is called.
 */
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class ProfileFloatingMessageButton : CircleImage
    {
        #region public properties

        public const int Size = 50;
        public const int MarginSize = 20;

        #endregion

        #region private properties

        System.Action? _callback;

        #endregion

        #region contructor

        public ProfileFloatingMessageButton()
        {
            Source = PropertyStorage.IsDarkModeEnabled ? "ico_message_circle_white.png" : "ico_message_circle_black.png";
            WidthRequest = HeightRequest = ScaleHelper.Scaled(Size);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Enabled(false);
        }

        public void Enabled(bool value)
        {
            // The button is visible only when the flag is true and a callback exists; Callback
            // itself does not change visibility, so Enabled(true) must be called after it.
            IsVisible = value && _callback != null;
        }

        #endregion

        #region callback

        public void Callback(System.Action callback, int milliseconds = 1000)
        {
            // A null callback is ignored; milliseconds is passed along with the callback to
            // SingleRunCommand.Create.
            if (callback == null) return;

            _callback = callback;
            var recognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(_callback, milliseconds)
            };
            GestureRecognizers.Add(recognizer);
        }

        #endregion
    }
}
