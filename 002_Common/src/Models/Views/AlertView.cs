/*
 * Shows the same kind of coloured banner as a Grid, so an action button can sit beside the text
 * instead of under it. The label fills a single star-width column in one auto-height row. A
 * non-empty button text adds an auto-width second column for the button. Otherwise, a non-null
 * handler makes the whole grid tappable.
 */
using System;
using Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Common.Models.Views
{
    public class AlertView : Grid
    {
        public AlertView(string text, string button = null, EventHandler buttonHandler = null,
            Color? backgroundColor = null, Color? textColor = null,
            Color? buttonBackgroundColor = null, Color? buttonTextColor = null, Thickness? margin = null,
            bool horizontal = false, Thickness? padding = null)
        {
            if (!margin.HasValue)
            {
                margin = new Thickness(0);
            }
            backgroundColor ??= ColorPalette.Red.Background;
            textColor ??= ColorPalette.Red.Text;

            Label label;
            // Padding defaults to 10 on every side, and the margin to zero.
            Padding = padding ?? 10;
            Margin = margin.Value;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = backgroundColor.Value;
            ColumnDefinitions =  new ColumnDefinitionCollection(){ new ColumnDefinition() { Width = GridLength.Star } };
            RowDefinitions =  new RowDefinitionCollection(){ new RowDefinition() { Height = GridLength.Auto } };

            Children.Add(label = new Xamarin.Forms.Label
            {
                TextColor = textColor.Value,
                VerticalTextAlignment = TextAlignment.Center,
                Style = StyleKit.ContentLabelStyle(),
                Text = text
            });
            SetColumn(label, 0);

            //если задан текст для кнопки, то добавляем её в конец
            if (!string.IsNullOrEmpty(button))
            {
                // The auto column takes the button's width, and the star column gives the label
                // whatever remains.
                ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition() { Width = GridLength.Auto });
                Xamarin.Forms.Button b = AppButton.Button(
                    button, buttonHandler, 
                    buttonBackgroundColor ?? ColorPalette.Red600.Background, 
                    buttonTextColor ?? ColorPalette.Red600.Text, 
                    13
                );
                // Only with horizontal does the button get a fixed 30 height, vertical centring
                // and end alignment (End on tablets, EndAndExpand elsewhere). Otherwise it keeps
                // the sizing that AppButton.Button gave it.
                if (horizontal)
                {
                    b.HeightRequest = 30;// не прижимает кнопку к верху если поставить
                    b.VerticalOptions = LayoutOptions.CenterAndExpand;
                    b.HorizontalOptions = Device.Idiom == TargetIdiom.Tablet ?
                        LayoutOptions.End 
                        : LayoutOptions.EndAndExpand; 
                }
                
                Children.Add(b);
                SetColumn(b, 1);
                return;
            }

            //если нет текста, но есть хэндлер - делаем его на тач
            if (buttonHandler == null)
            {
                return;
            }

            // A single-run tap command calls the handler on the main thread, with this grid as
            // sender and empty args.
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
