/*
 * An empty stack layout with zero spacing that starts hidden.
 */
using Common.DataModels;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class HiddenResultPlaceholderView : StackLayout
    {
        public HiddenResultPlaceholderView()
        {
            Spacing = 0;
            IsVisible = false;
        }
    }
}
