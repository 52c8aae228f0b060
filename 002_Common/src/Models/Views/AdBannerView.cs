using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class AdBannerView : StackLayout
    {
        public AdBannerSizeType Size { get; set; }

        public AdBannerView(AdBannerSizeType size, AdBannerSourceType source)
        {
            Size = size;
            // Two units taller than the web view it holds, plus the padding.
            HeightRequest = Settings.AdBannerDimensions[size].Height + 2 + 30;
            // Padding of 15 above and below.
            Padding = new Thickness(0, 15);
            Margin = 0;
            Children.Add(new AdBannerWebView(Size, source));
        }
    }
}
