/*
 * Base grid for the emoji, sticker and GIF pickers; it pins its single content view to a fixed
 * height.
 */
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class EmotionsContainerView : Grid
    {
        public const int StickerContainerSize = 270;
        /// <summary>
        /// The row and the requested height both use StickerContainerSize, so each picker takes 270
        /// units. Subclasses build the content in static methods because an argument to a base
        /// constructor cannot use the instance.
        /// </summary>
        protected EmotionsContainerView(View content)
        {
            RowSpacing = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = StickerContainerSize;
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = StickerContainerSize });
            Children.Add(content);
        }
    }
}
