/*
 * Builds a bar of three equal columns: a back button, an empty spacer and a forward button, all
 * driving the given WebView's history. Both buttons start dimmed to opacity. After each
 * navigation, each button turns fully opaque when its direction is available and dims again when
 * it is not.
 */
using Xamarin.Forms;

using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Models.Views {
  public class WebViewNavbar : Grid {
    public WebViewNavbar(WebView webView, int size = 48, double opacity = 0.4) {
      // A null webView is reported, then the constructor returns, leaving an empty grid with no
      // columns or buttons.
      Reports.Assert(webView != null, typeof(WebViewNavbar), "WebViewNavbar", "webView == null");
      
      if(webView == null) {
        return;
      }

      var iconBack = PropertyStorage.IsDarkModeEnabled ? "ico_arrow_left_white.png" : "ico_arrow_left.png";
      var iconFrwd = PropertyStorage.IsDarkModeEnabled ? "ico_arrow_right_white.png" : "ico_arrow_right.png";

      BackgroundColor = StyleKit.ContentBackgroundColor;
      
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
      RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});
      
      var dummy = new StackLayout();
      // Each click checks the history flag first, so tapping at either end of the history does
      // nothing.
      var back = AppButton.Image(iconBack, (sender, e) => {
        if(webView.CanGoBack) {
          webView.GoBack();
        }
      }, size, size);
      
      var forward = AppButton.Image(iconFrwd, (sender, e) => {
        if(webView.CanGoForward) {
          webView.GoForward();
        }
      }, size, size);

      Children.Add(back, 0, 0);
      Children.Add(dummy, 1, 0);
      Children.Add(forward, 2, 0);
        
      back.Opacity = opacity;
      forward.Opacity = opacity;
      
      webView.Navigated += (sender, args) => {
        ExtendedMainThread.BeginInvokeOnMainThread(async () => {
          // The flags are read 100 ms after Navigated fires, on the main thread, and then set each
          // button's opacity.
          await ExtendedTask.Delay(100);

          back.Opacity = webView.CanGoBack ? 1 : opacity;
          forward.Opacity = webView.CanGoForward ? 1 : opacity;
        });
      };
    }
  }
}
