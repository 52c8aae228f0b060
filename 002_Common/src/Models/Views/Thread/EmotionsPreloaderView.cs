/*
 * A loading indicator with the same height as the emotion containers, so it fills the same space
 * they do.
 */
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class EmotionsPreloaderView : StackLayout
    {
        public EmotionsPreloaderView()
        {
            HeightRequest = EmotionsContainerView.StickerContainerSize;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Children.Add(new PreloaderLayoutView());
        }
    }
}
