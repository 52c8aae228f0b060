/*
 * A WebView subclass that adds nothing; AdBannerWebView derives from it.
 */
using MR.Gestures;

namespace Common.Models.Views
{
	public class AdWebView : WebView
	{
        public AdWebView() : base()
		{
		}
	}
}
