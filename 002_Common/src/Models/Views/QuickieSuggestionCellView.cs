/*
 * Single-row banner: a text label sits in a star-width column, and a 30-high button sits in an
 * auto-width column on the right. Tapping the button invokes the given callback.
 */
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class QuickieSuggestionCellView : Grid
    {
        public QuickieSuggestionCellView(System.Action callback)
        {
            Padding = 8;
            // Non-Android platforms get a 1-unit bottom margin; Android gets none.
            Margin = Device.RuntimePlatform == "Android" ? new Thickness(0) : new Thickness(0, 0, 0, 1);
            BackgroundColor = StyleKit.AdminBackgroundColor;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Star)
            });

            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });

            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });

            var label = new Label
            {
                Text = "Atsakyk į žinutes greitesniu būdu!".T(),
                FontSize = 15,
                TextColor = StyleKit.AdminTextColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0, 0, 0)
            };

            // The callback is null-checked at click time, so a null callback makes the button do
            // nothing.
            var pauseButton = AppButton.Button("Greitukas".T(), (s, e) =>
            {
                callback?.Invoke();
            }, Color.White, StyleKit.AdminBackgroundColor);

            pauseButton.HeightRequest = 30;

            // Column 0 takes whatever width the auto-sized button in column 1 leaves.
            Children.Add(label, 0, 0);

            Children.Add(pauseButton, 1, 0);
        }
    }
}
