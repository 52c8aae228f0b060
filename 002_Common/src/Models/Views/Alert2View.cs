/*
 * Shows a coloured message banner as a vertical StackLayout, red by default, with the text in a
 * label and an optional action. A non-empty button text adds a button, wired to buttonHandler,
 * below the label. Without button text, a non-null handler makes the whole banner tappable
 * instead. With neither, the banner is static.
 */
using System;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class Alert2View : StackLayout
    {
        public Alert2View(string text, string button = null, EventHandler buttonHandler = null,
            Color? backgroundColor = null, Color? textColor = null, 
            Color? buttonBackgroundColor = null, Color? buttonTextColor = null, Thickness? margin = null)
        {
            if (!margin.HasValue)
            {
                margin = new Thickness(0);
            }

            // The red palette is the default for both the background and the text.
            backgroundColor ??= ColorPalette.Red.Background;
            textColor ??= ColorPalette.Red.Text;

            Label label;
            Padding = 10;
            Margin = margin.Value;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = backgroundColor.Value;

            Children.Add(label = new Label
            {
                TextColor = textColor.Value,
                VerticalTextAlignment = TextAlignment.Center,
                Style = StyleKit.ContentLabelStyle(),
                Text = text
            });

            //если задан текст для кнопки, то добавляем её в конец
            if (!string.IsNullOrEmpty(button))
            {
                // Because the stack is vertical, the button sits under the label, and EndAndExpand
                // pushes it to the right edge. The 30-unit height and side padding keep it
                // compact. The return stops a banner tap from being added as well.
                Xamarin.Forms.Button b = AppButton.Button(
                    button, buttonHandler,
                    buttonBackgroundColor ?? ColorPalette.Red600.Background,
                    buttonTextColor ?? ColorPalette.Red600.Text,
                    13
                );
                b.HeightRequest = 30;
                b.Padding = new Thickness(10,0);
                b.HorizontalOptions = LayoutOptions.EndAndExpand;
                Children.Add(b);
                return; 
            }

            //если нет текста, но есть хэндлер - делаем его на тач
            if (buttonHandler == null)
            {
                return; 
            }

            // The tap goes through SingleRunCommand and the main thread, then calls the handler
            // with the banner as sender and empty args.
            var tapRecognizer = new TapGestureRecognizer()
            {
                Command = SingleRunCommand.Create(() =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        buttonHandler(this, EventArgs.Empty);
                    });
                })
            };
            GestureRecognizers.Add(tapRecognizer);
        }
    }
}
