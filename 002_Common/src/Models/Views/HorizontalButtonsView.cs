using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// Wrapping row of buttons, each given a fixed height and a small gap to its right and below.
    /// </summary>
    public class HorizontalButtonsView : FlexLayout
    {
        public HorizontalButtonsView(List<Button> list, double fontSize = 30)
        {
            // Throws on a null list; an empty list leaves a bare layout with default settings.
            if (!list.Any())
            {
                return;
            }
            
            Direction = FlexDirection.Column;
            Wrap = FlexWrap.Wrap;

            foreach (var button in list)
            {
                // The fontSize parameter sets the button height, not the text size.
                button.HeightRequest = fontSize;
                
                // The wrapper padding leaves a 3-unit gap to the right and below each button.
                Children.Add(new StackLayout
                {
                    Padding = new Thickness(0, 0, 3, 3),
                    Children = { button } 
                });
            }
        }
    }
}
