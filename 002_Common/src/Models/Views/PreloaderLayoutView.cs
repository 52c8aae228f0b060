/*
 * Builds a full-size loading panel: a centered activity indicator with an optional caption below
 * it, both colored by the given color or by StyleKit.ContentTextColor.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class PreloaderLayoutView : StackLayout
    {
        #region constructor

        public PreloaderLayoutView(Color? color = null, string? text = null, Color backgroundColor = default)
        {
            Padding = 20;
            // A background equal to Color.Default falls back to StyleKit.ContentBackgroundColor.
            BackgroundColor = backgroundColor == Color.Default ? StyleKit.ContentBackgroundColor : backgroundColor;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            layout.Children.Add(new ActivityIndicator
            {
                Color = color ?? StyleKit.ContentTextColor,
                IsRunning = true
            });

            // The label and the 30-unit spacing are added only for non-null, non-empty text;
            // otherwise the spinner stands alone.
            if (!string.IsNullOrEmpty(text))
            {
                layout.Spacing = 30;
                layout.Children.Add(new Label
                {
                    Style = StyleKit.ContentLabelStyle(),
                    TextColor = color ?? StyleKit.ContentTextColor,
                    Text = text
                });
            }

            Children.Add(layout);
        }

        #endregion
    }
}
