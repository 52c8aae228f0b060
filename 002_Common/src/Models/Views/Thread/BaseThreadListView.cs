/*
 * Base frame for a message bubble in a thread list, styled by whether the message is the user's
 * own, quoted or a system message. UpdateLayout stores the system and padding flags, then derives
 * padding, colors, alignment and margin from them. The color helpers read those stored flags, and
 * subclasses use TextLabel and the helpers to build their labels.
 */
using Common.Helpers;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class BaseThreadListView : MR.Gestures.Frame
    {
        /// <summary>
        /// Matches the default value of the padding parameters.
        /// </summary>
        public const double PaddingValue = 12;
        private bool _system;
        private double _padding;
        protected BaseThreadListView(bool isMe, bool quoted, bool system = false, double padding = 12, double? margin = null)
        {
            UpdateLayout(isMe, quoted, system, padding, margin);
        }
        public void UpdateLayout(bool isMe, bool quoted = false, bool system = false, double padding = 12, double? margin = null)
        {
            // These fields must be set before CellBackgroundColor is called below, because it
            // reads both of them.
            _system = system;
            _padding = padding;
            Padding = padding;
            HasShadow = false;
            BorderColor = Color.Transparent;
            BackgroundColor = CellBackgroundColor(isMe);
            // Own or quoted bubbles align to the end, all others to the start.
            HorizontalOptions = isMe | quoted ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand;
            CornerRadius = 6;
            Margin = MarginValue(isMe);
            // A margin passed in replaces the one from MarginValue.
            if (margin != null)
                Margin = margin.Value;
        }
        /// <summary>
        /// Messages from others leave room on the right equal to the profile image size. Own
        /// messages leave that size plus 40 on the left.
        /// </summary>
        public static Thickness MarginValue(bool isMe)
        {
            if (!isMe)
                return new Thickness(0, 0, StyleKit.ThreadProfileImageSize, 0);
            return new Thickness(StyleKit.ThreadProfileImageSize + 40, 0, 0, 0);
        }
        /// <summary>
        /// Quoted text is smaller and tighter: 13 point at line height 1, against 16 point at 1.1.
        /// </summary>
        protected static Label TextLabel(string text, Color color, bool quoted = false)
        {
            return new Label
            {
                Text = text,
                TextColor = color,
                Style = StyleKit.ContentLabelStyle(),
                FontSize = quoted ? 13 : 16,
                LineHeight = quoted ? 1 : 1.1,
                LineBreakMode = LineBreakMode.WordWrap
            };
        }
        protected Color CellTextColor(bool isMe)
        {
            // System styling takes precedence over the isMe choice.
            if (_system)
                return ColorPalette.LightBlue.Text;
            if (!isMe)
                return StyleKit.SecondaryThreadTextColor;
            return StyleKit.PrimaryThreadTextColor;
        }
        protected Color CellBackgroundColor(bool isMe)
        {
            // Zero padding means no visible bubble, so the background is transparent even for
            // system messages.
            if (_padding.Equals(0))
                return Color.Transparent;
            if (_system)
                return ColorPalette.LightBlue.Background;
            if (!isMe)
                return StyleKit.SecondaryThreadBackgroundColor;
            return StyleKit.PrimaryThreadBackgroundColor;
        }
        /// <summary>
        /// Replaces the whole content with a single label. The text passes through Media.Message,
        /// and the color is always the primary thread color, whatever isMe was.
        /// </summary>
        public virtual void Update(string text, FontAttributes fontAttributes = FontAttributes.None)
        {
            var home = new Label
            {
                FontAttributes = fontAttributes,
                Text = Media.Message(text),
                FontSize = 16,
                TextColor = StyleKit.PrimaryThreadTextColor
            };
            Content = home;
        }
    }
}
