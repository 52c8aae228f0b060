/*
 * Shows a single preloader in a stack with no spacing, used as scroll content while data loads.
 */
using Common.Extensions;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class ScrollContentPlaceholderView : StackLayout
    {
        public ScrollContentPlaceholderView()
        {
            Spacing = 0;
            
            Children.Add(new PreloaderLayoutView());
        }
    }
}
