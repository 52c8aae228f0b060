/*
 * Builds a black, full-size grid that shows one photo with an overlay view, the line, taken from a
 * stream, a URL or ready-made images. Every path ends in _View except zoomable URLs on Android,
 * which draw the photo as HTML in a WebView with zoom enabled. Zoomable layouts put the line in a
 * top row, and the others put it in a bottom row. In both cases the photo spans every row behind
 * it. When no line is given, an empty StackLayout takes its place.
 */
using System.IO;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class PhotoView : Grid
    {
        /// <summary>
        /// Each layout has a single star row, so that row takes all the space the Auto row leaves,
        /// whatever these numbers are.
        /// </summary>
        public const double Height1 = 0.90;
        public const double Height2 = 0.10;
        
        /// <summary>
        /// The URL becomes the img src, shown full width on a dark background below a 50 px top
        /// margin.
        /// </summary>
        private const string HtmlFormat = "<html style=\"background:#212122\"><body style=\"margin-top:50px\"><img src=\"{0}\" width=\"100%\" /></body></html>";

        private readonly AppImage _photo = new AppImage {Aspect = Aspect.AspectFit, IsOpaque = true};
        
        public PhotoView(Stream stream, View line = null, double height1 = Height1, double height2 = Height2, bool zoomable = false)
        {
	        // A null stream leaves an empty grid with no rows or children.
	        Reports.Assert(stream != null, typeof(PhotoView), "PhotoView", "stream == null");
	        if (stream == null)
	        {
		        return;
	        }

	        using (var ms = new MemoryStream())
	        {
		        // Rewinds when possible, so bytes the caller already read are still included.
		        if (stream.CanSeek)
		        {
			        stream.Seek(0, SeekOrigin.Begin);
		        }

		        stream.CopyTo(ms);
		        
		        var bytes = ms.ToArray();

		        if (line == null)
		        {
			        line = new StackLayout();
		        }

		        // The factory creates a new MemoryStream over the copied bytes on each call, so it
		        // does not depend on ms, which is disposed at the end of the using block.
		        _photo.Source = ImageSource.FromStream(() => new MemoryStream(bytes));

		        _View(_photo, null, line, height1, height2, zoomable);
	        }
        }
        
        public PhotoView(string url, View line = null, double height1 = Height1, double height2 = Height2, bool zoomable = false)
        {
	        if (line == null)
	        {
		        line = new StackLayout();
	        }

	        // An empty URL gives null; a URL that is absolute after FixSchema is used as it is;
	        // anything else goes through Gallery with action "profile".
	        var image = !string.IsNullOrEmpty(url) ? url.FixSchema().IsAbsolute() ? url.FixSchema() : url.Gallery(action: "profile") : null;

	        // Only zoomable photos on Android use the WebView; zoomable photos on other platforms
	        // use the pinch container in _View.
	        if (Device.RuntimePlatform == "Android" & zoomable)
	        {
		        _ZoomableWebView(image, line, height1, height2);
	        }
	        else
	        {
		        _photo.Source = image;
		        _View(_photo, null, line, height1, height2, zoomable);       
	        }
        }
		
        public PhotoView(AppImage photo, AppImage photoPlaceholder, View line = null, double height1 = Height1, double height2 = Height2, bool zoomable = false)
        {
	        if (line == null)
	        {
		        line = new StackLayout();
	        }
	        
	        _View(photo, photoPlaceholder, line, height1, height2, zoomable);
        }
        
        private void _ZoomableWebView(string url, View line, double height1, double height2)
        {
	        RowSpacing = 0;
	        HorizontalOptions = LayoutOptions.FillAndExpand;
	        VerticalOptions = LayoutOptions.FillAndExpand;
	        BackgroundColor = ColorPalette.Black.Background;
	        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
	        RowDefinitions.Add(new RowDefinition { Height = new GridLength(height2, GridUnitType.Auto) });
	        RowDefinitions.Add(new RowDefinition { Height = new GridLength(height1, GridUnitType.Star) });

	        var webView = new WebView
	        {
		        HorizontalOptions = LayoutOptions.FillAndExpand,
		        VerticalOptions = LayoutOptions.FillAndExpand,
		        Source = new HtmlWebViewSource
		        {
			        Html = string.Format(HtmlFormat, url)
		        }
	        };

	        // Pinch zoom is enabled while the on-screen zoom buttons stay hidden.
	        Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.EnableZoomControls(webView.On<Xamarin.Forms.PlatformConfiguration.Android>(), true);
	        Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.DisplayZoomControls(webView.On<Xamarin.Forms.PlatformConfiguration.Android>(), false);

	        Children.Add(webView, 0, 0);
	        Children.Add(line, 0, 0);
	        
	        // The web view spans both rows, so the line in row 0 lies over its top.
	        SetRowSpan(webView, RowDefinitions.Count);
        }
        
        /// <summary>
        /// The placeholder is added first, so the photo, later placed in the same cell, is drawn
        /// above it.
        /// </summary>
        private void _View(AppImage photo, AppImage photoPlaceholder, View line, double height1, double height2, bool zoomable)
        {
	        RowSpacing = 0;
	        Padding = 0; 
	        Margin = 0; 
	        HorizontalOptions = LayoutOptions.FillAndExpand;
	        VerticalOptions = LayoutOptions.FillAndExpand;
	        BackgroundColor = ColorPalette.Black.Background;
	        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});

	        if (photoPlaceholder != null)
	        {
		        Children.Add(photoPlaceholder, 0, 0);
	        }

	        if (zoomable)
	        {
		        var container = new PinchToZoomContainerView {Content = photo};
			
		        // Auto row 0 holds the line above the pinch container, which spans both rows.
		        RowDefinitions.Add(new RowDefinition {Height = new GridLength(height2, GridUnitType.Auto)});
		        RowDefinitions.Add(new RowDefinition {Height = new GridLength(height1, GridUnitType.Star)});

		        Children.Add(container, 0, 0);
		        Children.Add(line, 0, 0);

		        SetRowSpan(container, RowDefinitions.Count);			      
	        }
	        else
	        {
		        // The order is reversed: the star row comes first and the line sits in Auto row 1,
		        // over the bottom of the photo that spans both rows.
		        RowDefinitions.Add(new RowDefinition {Height = new GridLength(height1, GridUnitType.Star)});
		        RowDefinitions.Add(new RowDefinition {Height = new GridLength(height2, GridUnitType.Auto)});

		        Children.Add(photo, 0, 0);
		        Children.Add(line, 0, 1);

		        SetRowSpan(photo, RowDefinitions.Count);		        			
	        }

	        // The span is set only here, because RowDefinitions.Count reaches 2 only after the
	        // branch above adds the rows.
	        if (photoPlaceholder != null)
	        {
		        SetRowSpan(photoPlaceholder, RowDefinitions.Count);
	        }
        }
    }
}
