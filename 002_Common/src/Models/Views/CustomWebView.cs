/*
 * A gesture-enabled web view that carries a title-changed handler and a zoom flag for other code
 * to use. A companion grid shows the web view across two rows and places a `WebViewNavbar` in the
 * auto-height bottom row, drawn over the web view's lower edge.
 */
using System;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class CustomWebView : MR.Gestures.WebView
    {
        public EventHandler<string> TitleChanged { get; set; }
        public bool Zoomable { get; set; }

        public CustomWebView() {}
    }

    public class CustomWebViewWithNavbar : Grid
    {
        public CustomWebViewWithNavbar(CustomWebView webView)
        {
            // A null web view is reported and then leaves the grid empty.
            Reports.Assert(webView != null, typeof(CustomWebViewWithNavbar), nameof(CustomWebViewWithNavbar), "webView == null");
            
            if (webView == null)
            {
                return;
            }
            
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        
            Children.Add(webView, 0, 0);
            // Spanning both rows lets the web view fill the space behind the navbar in row 1.
            Grid.SetRowSpan(webView, 2);
            
            var navbar = new WebViewNavbar(webView, 48, 0.4);
            Children.Add(navbar, 0, 1);
        }
    }
}
