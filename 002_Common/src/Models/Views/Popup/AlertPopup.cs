/*
 * Builds a centered popup that shows one label per message, stacked vertically, with an optional
 * button added after them. The single-message constructor wraps its text in a one-element array
 * and passes it to the array constructor, which builds the layout and hands it to the base class
 * through AddContent.
 */
using Xamarin.Forms;

namespace Common.Models.Views.Popup
{
    public class AlertPopup : BasePopup
    {
        public AlertPopup(INavigation navigation, 
            string message, 
            Button button = null) : 
            this(navigation, new[] { message },
            button)
        {
        }
        
        public AlertPopup(INavigation navigation, 
            string[] messages, 
            Button button = null) : base(navigation)
        {
            var stackLayout = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center, 
                VerticalOptions = LayoutOptions.Center
            };
            
            // Each message gets its own label with a 10-unit bottom margin, so an empty array
            // leaves only the button, if one was passed.
            foreach (var item in messages)
                stackLayout.Children.Add(new Label
                {
                    Text = item,
                    Style = StyleKit.ContentLabelStyleH3(),
                    Margin = new Thickness(0, 0, 0, 10),
                    TextColor = StyleKit.ContentTextColor
                });

            if (button != null)
                stackLayout.Children.Add(button);

            AddContent(stackLayout, true);
        }
    }
}
