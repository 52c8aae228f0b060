/*
 * Puts a square image of the given size in a fixed first column, and the caller's label fills the
 * remaining width.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class MediaListItemView : Grid
    {
        public MediaListItemView(Label label, string image, double size = 40)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // The first column is exactly size wide, 40 units by default, matching the image's
            // width request so the label starts right after it.
            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = size
            });

            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            Children.Add(new AppImage
            {
                WidthRequest = size,
                HeightRequest = size,
                Aspect = Aspect.AspectFit,
                Source = image,
                BackgroundColor = Color.Transparent
            }, 0, 0);

            Children.Add(label, 1, 0);
        }
    }
}
