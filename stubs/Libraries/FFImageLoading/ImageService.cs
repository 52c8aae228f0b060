// Stand-in for the FFImageLoading package: the image loader. It fetches URLs over HTTP into a
// memory cache, reads streams, and decodes, scales and encodes with SkiaSharp (TaskParameter).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;

namespace FFImageLoading
{
    /// <summary>
    /// The shared loader: each Load… call starts a fluent TaskParameter.
    /// </summary>
    public class ImageService
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Downloaded images by URL, with the time they expire (DateTime.MaxValue when no cache
        /// duration was given).
        /// </summary>
        private readonly Dictionary<string, (byte[] Data, DateTime Expires)> _memoryCache =
            new Dictionary<string, (byte[] Data, DateTime Expires)>();

        public static ImageService Instance { get; } = new ImageService();

        private ImageService()
        {
        }

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null)
        {
            return new TaskParameter(cancellationToken => _FetchAsync(url, cacheDuration, true, cancellationToken), LoadingResult.Internet);
        }

        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream)
        {
            return new TaskParameter(async cancellationToken =>
            {
                using var source = await stream(cancellationToken);
                return StreamExtensions.ToByteArray(source);
            }, LoadingResult.Stream);
        }

        /// <summary>
        /// Returns the bytes at the URL, from the memory cache when useCache is set and the cached
        /// copy has not expired; a download is cached only when useCache is set.
        /// </summary>
        internal async Task<byte[]> _FetchAsync(string url, TimeSpan? cacheDuration, bool useCache,
            CancellationToken cancellationToken)
        {
            if (useCache)
            {
                lock (_memoryCache)
                {
                    if (_memoryCache.TryGetValue(url, out var cached) && cached.Expires > DateTime.UtcNow)
                        return cached.Data;
                }
            }

            using var response = await Client.GetAsync(new Uri(url, UriKind.Absolute), cancellationToken);
            response.EnsureSuccessStatusCode();
            var data = await response.Content.ReadAsByteArrayAsync();

            if (useCache)
            {
                var expires = cacheDuration.HasValue ? DateTime.UtcNow + cacheDuration.Value : DateTime.MaxValue;
                lock (_memoryCache)
                {
                    _memoryCache[url] = (data, expires);
                }
            }

            return data;
        }
    }
}
