/*
 * Builds labelled form controls and checks form input. Each builder wraps its control in a new
 * StackLayout, puts an optional label above it and appends that stack to the caller's layout. It
 * then returns the control so the caller can read or wire it later. Switcher instead lays out a
 * switch and its texts in a grid, and taps on those texts also flip the switch. The Validate
 * methods return true on acceptable input; otherwise they run the optional callback and return
 * false, so callers can run several checks and react to each failure.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common.DataModels;
using Common.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public static class AppForm
    {
        /// <summary>
        /// Unlike Label, this only creates the bold subtitle and leaves adding it to a layout to
        /// the caller.
        /// </summary>
        public static Label SubTitleLabel(string title)
        {
            var label = new Label {Text = title, Style = StyleKit.ContentLabelStyle(), FontAttributes = FontAttributes.Bold};
            return label;
        }

        /// <summary>
        /// MaxChars gets maxLength, so trimming comes from AppEntry's own handler. With no
        /// maxLength the entry has no cap unless it is a password field.
        /// </summary>
        public static AppEntry Entry(this StackLayout parent, string title, string value = null, int? maxLength = null, Keyboard keyboard = null, bool password = false, string placeholder = null)
        {
            var parentStack = new StackLayout();
            var entry = new AppEntry {HorizontalOptions = LayoutOptions.FillAndExpand, Style = StyleKit.ContentEntryStyle(), MaxChars = maxLength, Keyboard = keyboard, IsPassword = password, Placeholder = placeholder, Text = value};
            
            if (password)
            {
                // Password fields also get the built-in MaxLength of 30, which applies alongside
                // any MaxChars.
                entry.MaxLength = 30;
            }

            if (!string.IsNullOrEmpty(title))
            {
                // The label is added before the entry so it sits above it in the vertical stack.
                Label(parentStack, title);
            }
            
            parentStack.Children.Add(entry);
            parent.Children.Add(parentStack);
            return entry;
        }
        
        /// <summary>
        /// Unlike Entry, this is not an extension method. The editor grows with its text, and bold
        /// only affects the title label.
        /// </summary>
        public static Editor Editor(StackLayout parent, string title, string value = null, bool bold = true)
        {
            var stack = new StackLayout();
            var entry = new Editor { Style = StyleKit.ContentEditorStyle(), AutoSize = EditorAutoSizeOption.TextChanges, Text = value};

            if (!string.IsNullOrEmpty(title))
            {
                Label(stack, title, null, bold);
            }
            
            stack.Children.Add(entry);
            parent.Children.Add(stack);
            return entry;
        }

        public static LocationAutocompleteView LocationAuthAutocomplete(StackLayout parent, string title, string text, Action<LocationAuthItem> tappedAction = null, Action<string> textChangedAction = null)
        {
            var stack = new StackLayout();
            // Auth receives the initial text and both callbacks and returns the view that is added
            // to the stack and returned.
            var auto = new LocationAutocompleteView().Auth(text, tappedAction, textChangedAction);

            if (!string.IsNullOrEmpty(title))
            {
                Label(stack, title);
            }

            stack.Children.Add(auto);
            parent.Children.Add(stack);
            return auto;
        }
        
        /// <summary>
        /// Uses the same layout as LocationAuthAutocomplete, but the view is set up through Choose
        /// for LocationChooseItem taps and is not returned.
        /// </summary>
        public static void LocationChooseAutocomplete(this StackLayout parent, string title, string text, Action<LocationChooseItem> tappedAction = null, Action<string> textChangedAction = null)
        {
            var stack = new StackLayout();
            var auto = new LocationAutocompleteView().Choose(text, tappedAction, textChangedAction);
            
            if (!string.IsNullOrEmpty(title))
            {
                Label(stack, title);
            }

            stack.Children.Add(auto);
            parent.Children.Add(stack);
        }

        /// <summary>
        /// Delegates to Label, which adds the label to the layout and applies the optional margin.
        /// </summary>
        public static Label TitleLabel(StackLayout layout, string text, Thickness? thickness = null, bool bold = true)
        {
            var label = Label(layout, text, thickness);
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }

            return label;
        }
        
        public static Label Label(StackLayout layout, string text = null, Thickness? thickness = null, bool bold = true)
        {
            // A null thickness becomes a zero margin.
            var label = new Label {HorizontalOptions = LayoutOptions.StartAndExpand, Style = StyleKit.ContentLabelStyle(), Margin = thickness ?? new Thickness(0, 0), Text = text};
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }
            
            layout.Children.Add(label);
            return label;
        }
        
        /// <summary>
        /// Lays out a switch in column 0, with an optional title in row 0 and an optional
        /// description in row 1 of column 1, and adds the grid to parent. Vertical padding is 5
        /// without a description and 10 with one. A missing background color falls back to a grey
        /// that follows dark mode.
        /// </summary>
        public static Switch Switcher(this StackLayout parent, string title, bool isToggled, EventHandler<ToggledEventArgs> handler = null, bool isEnabled = true, Color? backgroundColor = null, string description = null)
        {
            var element = new Switch {IsToggled = isToggled, IsEnabled = isEnabled, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand};

            var grid = new Grid { Padding = new Thickness(10, string.IsNullOrEmpty(description) ? 5 : 10), BackgroundColor = backgroundColor ?? (PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey800.Background : ColorPalette.Grey100.Background), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // With no description the single row takes the star height; with one it sizes to its
            // content.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, string.IsNullOrEmpty(description) ? GridUnitType.Star : GridUnitType.Auto) });
            
            grid.Children.Add(element, 0, 0);

            TapGestureRecognizer tapGestureRecognizer = null;
            // Only an enabled switch gets the tap recognizer, so tapping the texts of a disabled
            // switch does nothing.
            if (isEnabled)
            {
                tapGestureRecognizer = new TapGestureRecognizer {Command = SingleRunCommand.Create(() =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Flipping IsToggled raises the switch's Toggled event, so a label tap
                            // reaches handler just as touching the switch does.
                            element.IsToggled = !element.IsToggled;
                        });
                    })
                };
            }
            
            if (!string.IsNullOrEmpty(title))
            {
                // The star column exists only when there is a title; without one the grid holds
                // just the auto column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                
                var label = new Label();
                label.Margin = new Thickness(10, 0, 0, 0);
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Start;
                // A title with a description below it uses the H3 style instead of the plain
                // content style.
                label.Style = string.IsNullOrEmpty(description) ? StyleKit.ContentLabelStyle() : StyleKit.ContentLabelStyleH3();
                label.TextColor = (PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey800.Text : ColorPalette.Grey100.Text);
                label.Text = title;
                label.Padding = 0;
                label.LineHeight = 1;

                if (tapGestureRecognizer != null)
                {
                    // One recognizer instance is shared by the title and description labels.
                    label.GestureRecognizers.Add(tapGestureRecognizer);
                }
                
                grid.Children.Add(label, 1, 0);
            }
            
            if (!string.IsNullOrEmpty(description))
            {
                var label = new Label();
                label.Margin = new Thickness(10, 0, 0, 0);
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Start;
                label.Style = StyleKit.ContentLabelStyle();
                label.TextColor = (PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey800.Text : ColorPalette.Grey100.Text);
                label.Text = description;
                label.Padding = 0;
                label.LineHeight = 1;

                if (tapGestureRecognizer != null)
                {
                    label.GestureRecognizers.Add(tapGestureRecognizer);
                }
                
                grid.Children.Add(label, 1, 1);
            }
            
            parent.Children.Add(grid);
            
            // The handler is attached only after IsToggled was set, so the initial value does not
            // trigger it.
            if (handler != null)
            {
                element.Toggled += handler;
            }
            return element;
        }
        
        /// <summary>
        /// Fills the picker from values and preselects the entry equal to selected. If several
        /// entries match, the last one wins, so values a, b, a with selected a gives index 2.
        /// </summary>
        public static Picker Picker(this StackLayout parent, string title, IList<string> values = null, string selected = null)
        {
            var stack = new StackLayout {HorizontalOptions = LayoutOptions.FillAndExpand};
            var picker = new Picker {HorizontalOptions = LayoutOptions.FillAndExpand, Style = StyleKit.ContentPickerStyle()};

            if (values != null)
            {
                foreach (var value in values)
                {
                    picker.Items.Add(value);
                    if (value == selected)
                    {
                        // Count is read after the add, so the index of the matching value is one
                        // less.
                        picker.SelectedIndex = picker.Items.Count - 1;
                    }
                }
            }

            if (!string.IsNullOrEmpty(title))
            {
                Label(stack, title);
            }
            
            stack.Children.Add(picker);
            parent.Children.Add(stack);
            return picker;
        }

        /// <summary>
        /// Passes only an explicit true; null and false both run the callback.
        /// </summary>
        public static bool Validate(bool? input, Action callback)
        {
            if (input != null && input.Value)
            {
                return true;
            }

            callback?.Invoke();
            return false;
        }
        
        /// <summary>
        /// Passes only when a picker is given and has a selection; a SelectedIndex of -1 means
        /// nothing is selected.
        /// </summary>
        public static bool Validate(Picker input, Action callback)
        {
            if (input != null && input.SelectedIndex != -1)
            {
                return true;
            }

            callback?.Invoke();
            return false;
        }
        
        public static bool Validate(string input, Action callback)
        {
            // Whitespace-only input, such as three spaces, trims to length 0 and fails.
            if (!string.IsNullOrEmpty(input) && input.Trim().Length > 0)
            {
                return true;
            }

            callback?.Invoke();
            return false;
        }
        
        /// <summary>
        /// Null or empty input always passes. Otherwise the length must be strictly below
        /// maxLength, so with a maxLength of 10, nine characters pass and ten fail.
        /// </summary>
        public static bool ValidateMaxLength(string input, int maxLength, Action callback)
        {
            if (string.IsNullOrEmpty(input))
            {
                return true;
            }
            
            if (input.Length < maxLength)
            {
                return true;
            }

            callback?.Invoke();
            return false;
        }
        
        /// <summary>
        /// Fails when the input contains, anywhere, text matching the email pattern or a link. Null
        /// is checked as an empty string and passes.
        /// </summary>
        public static bool ValidateBannedContent(string input, Action callback)
        {
            const string patternEmail = @"(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))";
            const string patternLink = @"(https?://\S+|www\.\S+)";

            if (!Regex.IsMatch(input ?? string.Empty, patternEmail, RegexOptions.IgnoreCase))
            {
                if (!Regex.IsMatch(input ?? string.Empty, patternLink))
                {
                    return true;
                }
            }
            
            callback?.Invoke();
            return false;
        }
    }
}
