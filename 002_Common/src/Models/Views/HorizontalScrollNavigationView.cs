/*
 * Stacks a content view above a navigation view in a single-column grid. The content takes the
 * remaining height, and the navigation takes only what it needs.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class HorizontalScrollNavigationView : Grid
    {
        public HorizontalScrollNavigationView(View content, View navigation)
        {
            // Zero spacing makes the navigation row sit directly under the content.
            RowSpacing = 0;

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            
            Children.Add(content, 0, 0);
            Children.Add(navigation, 0, 1);
        }
    }
}
