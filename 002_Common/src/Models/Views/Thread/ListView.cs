/*
 * Wraps a given StackLayout for a thread page, setting zero spacing and fill options only when the
 * paginator has items. On Android the list goes inside an extra filling StackLayout; on other
 * platforms it is added directly.
 */
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class ListView : StackLayout
    {
        public ListView(StackLayout listView, IGenericPaginator<ThreadListItem> data)
        {
            // A null list is reported, then this view stays empty.
            Reports.Assert(listView != null, typeof(ListView), "ListView", "item == null");
            if (listView == null) return;
            // With a null paginator, null list or no items, the list is added without the settings
            // below.
            if (data?.List == null || data.List.Any() == false)
            {
                Children.Add(listView);
                return;
            }
            
            Spacing = 0;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            StackLayout layout = new StackLayout();
            if (Device.RuntimePlatform == "Android")
            {
                layout.VerticalOptions = LayoutOptions.FillAndExpand;
                layout.Children.Add(listView);
                Children.Add(layout);
            }
            else
            {
                Children.Add(listView);
            }
        }
    }
}
