/*
 * A list view whose pull-to-refresh, on Android only, is on while the first item is showing.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class CustomListView : ListView
    {
        public CustomListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                ItemAppearing += (sender, args) =>
                {
                    // Enabled when item 0 appears and disabled when it scrolls away, so refresh
                    // can only start from the top of the list.
                    if (args.ItemIndex == 0)
                    {
                        IsPullToRefreshEnabled = true;
                    }
                };
                
                ItemDisappearing += (sender, args) =>
                {
                    if (args.ItemIndex == 0)
                    {
                        IsPullToRefreshEnabled = false;
                    }
                };
            }
        }
    }
}
