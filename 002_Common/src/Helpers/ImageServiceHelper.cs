/*
 * Warms the FFImageLoading cache for a set of image URLs, one at a time, skipping null or empty
 * entries and ignoring any load failure.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading;

namespace Common.Helpers
{
    public static class ImageServiceHelper
    {
        public static async Task PreloadAsync(IReadOnlyCollection<string> list)
        {
            if (list == null || !list.Any())
                return;

            foreach (var item in list.Where(sub => !string.IsNullOrEmpty(sub)))
            {
                try
                {
                    // Each URL is awaited before the next starts, and it is cached for one hour.
                    await ImageService.Instance.LoadUrl(item, TimeSpan.FromHours(1)).Preload().RunAsync();
                }
                catch
                {
                }
            }
        }
    }
}
