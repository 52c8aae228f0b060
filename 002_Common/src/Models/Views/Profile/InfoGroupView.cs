/*
 * Draws a section heading row: an icon in a fixed-width first column and a bold title filling the
 * remaining width.
 */
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views.Profile
{
    public class InfoGroupView : Grid
    {
        #region Properties

        /// <summary>
        /// Unscaled side of the icon; it is passed through ScaleHelper.Scaled for both the column
        /// width and the image size, so the image exactly fits its column.
        /// </summary>
        public const int Size = 20;
        public const int Spacing = 5;

        #endregion Properties

        #region Construct

        public InfoGroupView(string title, string image, int padding)
        {
            ColumnSpacing = Spacing;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // Horizontal padding comes from the caller, while top and bottom are fixed at 6.
            Padding = new Thickness(padding, 6, padding, 6);

            ColumnDefinitions.Add(new ColumnDefinition { Width = ScaleHelper.Scaled(Size) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Children.Add(new AppImage { WidthRequest = ScaleHelper.Scaled(Size), HeightRequest = ScaleHelper.Scaled(Size), Source = image, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.Transparent }, 0, 0);
            Children.Add(new Label { Style = StyleKit.ContentLabelStyleH3(), Text = title, FontAttributes = FontAttributes.Bold }, 1, 0);
        }

        #endregion Construct
    }
}
