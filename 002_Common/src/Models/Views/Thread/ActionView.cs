/*
 * Shows one optional 25 by 25 icon and runs an action when the stack is tapped.
 */
using System;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class ActionView : StackLayout
    {
        public ActionView(string icon, Action callback)
        {
            Orientation = StackOrientation.Horizontal;

            // A null or empty icon adds no image, but the tap recognizer is still attached.
            if (!string.IsNullOrEmpty(icon))
            {
                Children.Add(new AppImage
                {
                    WidthRequest = 25,
                    HeightRequest = 25,
                    Source = icon,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                });
            }

            var tapGesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // A null callback makes the tap do nothing.
                    callback?.Invoke();
                })
            };

            GestureRecognizers.Add(tapGesture);
        }
    }
}
