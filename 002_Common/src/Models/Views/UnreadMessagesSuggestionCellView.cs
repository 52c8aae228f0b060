using System;
using System.Threading.Tasks;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// One-row bar above the thread list that switches between all requests and unread requests
    /// only; the button runs the callback, which swaps the filter and reloads.
    /// </summary>
    public class UnreadMessagesSuggestionCellView : Grid
    {
        /// <param name="isActive">True when only unread requests are shown now</param>
        /// <param name="callback">Switches the filter</param>
        public UnreadMessagesSuggestionCellView(bool isActive, Func<Task> callback)
        {
            Padding = 8;
            // Same thin gap below the bar as the other suggestion cells off Android.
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
                Text = isActive ? "Rodomos tik neperskaitytos užklausos.".T() : "Peržiūrėk tik neperskaitytas užklausas!".T(),
                FontSize = 15,
                TextColor = StyleKit.AdminTextColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0, 0, 0)
            };

            var button = AppButton.Button(isActive ? "Rodyti visas".T() : "Neperskaitytos".T(), async (s, e) =>
            {
                if (callback != null)
                {
                    await callback();
                }
            }, Color.White, StyleKit.AdminBackgroundColor);

            button.HeightRequest = 30;

            Children.Add(label, 0, 0);

            Children.Add(button, 1, 0);
        }
    }
}
