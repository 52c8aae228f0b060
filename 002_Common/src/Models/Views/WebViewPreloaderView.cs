/*
 * A full-width strip in the primary button colours that shows the given text centred, with 10
 * horizontal and 5 vertical padding.
 */
using Xamarin.Forms;

using Common.Models.Locale;

namespace Common.Models.Views {
  internal class WebViewPreloaderView : StackLayout {    
    public WebViewPreloaderView(string text) {
      Padding = new Thickness(10, 5);
      BackgroundColor = StyleKit.ButtonPrimaryBackgroundColor;
      HorizontalOptions = LayoutOptions.FillAndExpand;
      
      Children.Add(new Label {
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        TextColor = StyleKit.ButtonPrimaryTextColor,
        Text = text
      });
    }
  }
}
