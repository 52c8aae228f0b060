/*
 * Wraps a styled Entry in a full-width StackLayout. Optional colours override the defaults, and a
 * callback receives the Entry itself on every text change.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class EntryView : StackLayout
    {
        private readonly Entry _entry;

        public EntryView(string value, string placeholder, System.Action<Entry> textChangedAction = null, Color? textColor = null, Color? backgroundColor = null, Color? placeholderColor = null)
        {
            // If no placeholder colour is passed, it depends on dark mode: Grey200 when dark mode
            // is on, Grey800 when it is off.
            _entry = new Entry
            {
                Text = value,
                Placeholder = placeholder,
                PlaceholderColor = placeholderColor ?? (PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey200.Background : ColorPalette.Grey800.Background),
                Style = StyleKit.ContentEntryStyle()
            };
                                    
            if (textColor.HasValue) _entry.TextColor = textColor.Value;
            // The background colour is applied to the wrapping layout, not to the Entry. The text
            // colour, by contrast, goes on the Entry and otherwise comes from the style.
            if (backgroundColor.HasValue) BackgroundColor = backgroundColor.Value;
            
            _entry.TextChanged += (sender, e) =>
            {
                // The callback gets the Entry rather than the new text, so it reads _entry.Text,
                // which already holds the change.
                textChangedAction?.Invoke(_entry);
            };
                    
            Children.Add(_entry);

            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
        
        public void Focus()
        {
            // Any exception thrown by focusing is swallowed, so a failed focus is silent.
            try
            {
                _entry.Focus();
            }
            catch
            {
                /* unused */
            }
        }
    }
}
