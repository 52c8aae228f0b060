/*
 * A rounded badge that shows a bindable value, such as a count. Any change to `Value` calls
 * `Update`, which hides the badge for empty or zero values. Otherwise it sets the text and colours
 * from the value's notification type: red for Red, white for every other type.
 */
using Common.DataModels;
using Common.Models.Service;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Common.Models.Views
{
    public class BadgeView : PancakeView
    {
        /// <summary>
        /// One-way bindable property with a null default; the change handler forwards each new
        /// value to `Update`.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(BadgeValue), typeof(BadgeView), null, BindingMode.OneWay, null, OnValuePropertyChanged);

        public BadgeValue Value
        {
            get => (BadgeValue) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
     
        private readonly Label _label;

        private static void OnValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BadgeView view)
            {
                view.Update((BadgeValue) newValue);
            }
        }

        public BadgeView()
        {
            _label = new Label
            {
                Style = StyleKit.ContentLabelStyleH6(),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            Content = _label;

            IsVisible = false;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            HorizontalOptions = LayoutOptions.EndAndExpand;
            // Narrow padding while hidden; `Update` widens it to 6 horizontally when a value is
            // shown.
            Padding = new Thickness(3, 3);
            CornerRadius = 10;
        }

        public void Update(BadgeValue value)
        {
            // Compares text, so a value of 0 gives "0" and hides the badge, while 5 gives "5" and
            // shows it.
            if (value == null || value.Value == null || string.IsNullOrEmpty(value.Value.ToString()) || value.Value.ToString() == "0")
            {
                _label.Text = string.Empty;
                
                IsVisible = false;
                
                return;
            }
            
            var text = value.Value.ToString();

            _label.TextColor = _TextColor(value.Type);
            _label.Text = text;
            Padding = new Thickness(6, 3);
            BackgroundColor = _BackgroundColor(value.Type);

            IsVisible = true;
        }
        
        /// <summary>
        /// Any type other than Red falls back to the white palette.
        /// </summary>
        private static Color _BackgroundColor(NotificationType item)
        {
            return item switch
            {
                NotificationType.Red => ColorPalette.Red.Background,
                _ => ColorPalette.White.Background
            };
        }

        private static Color _TextColor(NotificationType item)
        {
            return item switch
            {
                NotificationType.Red => ColorPalette.Red.Text,
                _ => ColorPalette.White.Text
            };
        }
    }
}
