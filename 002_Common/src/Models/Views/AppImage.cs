/*
 * Sets up a cached image view that keeps images in memory only, for the cache duration from
 * Settings, with no retries. When a loaded image turns out to be 1 by 1 pixels, it swaps in a 404
 * placeholder.
 */
using System;
using Common.Helpers;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class AppImage : CachedImage
    {
        public AppImage()
        {
            BitmapOptimizations = true;
            CacheDuration = Settings.ImageCacheValidity;
            CacheType = CacheType.Memory;
            RetryCount = 0;

            Success += (sender, args) =>
            {
                if (args?.ImageInformation == null)
                {
                    return;
                }
       
                var width = args.ImageInformation.OriginalWidth;
                var height = args.ImageInformation.OriginalHeight;

                if (width.Equals(1) && height.Equals(1))
                {
                    // Source is replaced on the main thread with a cropped placeholder sized to
                    // the requested width and height.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        Source = Media.PlaceholderImg404(WidthRequest, HeightRequest, "crop");
                    });
                    
                    return;
                }
            };
        }
    }
}
