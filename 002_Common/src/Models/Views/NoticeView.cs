namespace Common.Models.Views
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Shows a single-row banner with a message that fills the free width and a compact action
    /// button on the right. Tapping the button runs the callback.
    /// </summary>
    public class NoticeView : Grid
    {
        public NoticeView(string message, string buttonText, Action callback)
        {
            this.Padding = new Thickness(8);
            this.BackgroundColor = StyleKit.SecondaryBackgroundColor;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.Center;

            this.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            // The star column takes whatever width the auto-sized button column leaves, so a long
            // message wraps instead of pushing the button off screen.
            this.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            this.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Auto
            });

            Label label = new Label
            {
                Text = message,
                TextColor = StyleKit.SecondaryTextColor,
                FontSize = 15,
                Margin = new Thickness(5, 0, 10, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // On platforms other than Android, the text gets two spaces on each side to widen the
            // button. A null callback makes the button do nothing.
            Button button = AppButton.Primary(
                Device.RuntimePlatform == Device.Android ? buttonText : "  " + buttonText + "  ",
                (s, e) =>
                {
                    callback?.Invoke();
                });

            button.VerticalOptions = LayoutOptions.Center;
            button.HeightRequest = 30;

            // Children.Add(view, column, row): the label goes in column 0 and the button in column
            // 1, both in row 0.
            this.Children.Add(label, 0, 0);
            this.Children.Add(button, 1, 0);

            this.MinimumHeightRequest = 70;
        }
    }
}
