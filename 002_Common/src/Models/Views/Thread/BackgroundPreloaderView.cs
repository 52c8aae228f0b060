/*
 * Places a preloader over the content in one grid cell.
 */
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class BackgroundPreloaderView : Grid
    {
        public BackgroundPreloaderView(NotifyLayoutView content, PreloaderLayoutView preloader)
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Children.Add(content, 0, 0);
            Children.Add(preloader, 0, 1);
            // The preloader is first added to row 1 and then moved to row 0. It therefore overlaps
            // the content in the star row, and the Auto row holds nothing.
            SetRow(preloader, 0);
            SetColumn(preloader, 0);
            SetRowSpan(preloader, 1);
            SetColumnSpan(preloader, 1);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
