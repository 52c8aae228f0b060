/*
 * Lays the given buttons out in a left-to-right row that wraps onto new lines, with each button
 * inside a padded StackLayout.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class HorizontalButtonsView : FlexLayout
    {
        public HorizontalButtonsView(List<Button> buttons, double fontSize = 30, double bottomMargin = 0)
        {
            // An empty list leaves the layout with default settings and no children.
            if (!buttons.Any())
            {
                return;
            }
            
            Direction = FlexDirection.Row;
            Wrap = FlexWrap.Wrap;
            Margin = new Thickness(0, 0, 0, bottomMargin);

            foreach (var button in buttons)
            {
                // The fontSize argument becomes each button's height request.
                button.HeightRequest = fontSize;
                
                Children.Add(new StackLayout
                {
                    Padding = new Thickness(0, 0, 3, 3),
                    Children = { button } 
                });
            }
        }
    }
}
