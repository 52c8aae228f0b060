/*
 * Thin full-width line, 0.5 high by default, with equal left and right margins; a null color falls
 * back to a grey chosen by dark mode.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    class SeparatorView : StackLayout
    {
        #region constructor

        public SeparatorView(double size = 0.5, int margin = 0, Color? color = null)
        {
            color ??= PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey700.Background : ColorPalette.Grey400.Background;
            
            HeightRequest = size;
            BackgroundColor = color.Value;
            Margin = new Thickness(margin, 0);
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        #endregion
    }
}
