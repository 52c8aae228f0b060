// Stand-in for the FFImageLoading package: its image view. It is Xamarin.Forms' own Image (Source,
// Aspect, IsOpaque) with the loader's settings; once a new Source has been read and decoded it
// raises Success with the image's original pixel size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        /// <summary>
        /// Raised on the thread that set Source (its SynchronizationContext), or on the loading
        /// thread when there was none. A source that can't be read or decoded raises nothing.
        /// </summary>
        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        /// <summary>
        /// Shown while Source loads.
        /// </summary>
        public ImageSource LoadingPlaceholder { get; set; }

        public CacheType CacheType { get; set; } = CacheType.Memory;

        /// <summary>
        /// How long a downloaded Source stays in the memory cache; zero keeps it for the process.
        /// </summary>
        public TimeSpan CacheDuration { get; set; }

        public bool BitmapOptimizations { get; set; }

        public int RetryCount { get; set; }

        public bool FadeAnimationEnabled { get; set; } = true;

        public List<ITransformation> Transformations { get; } = new List<ITransformation>();

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SourceProperty.PropertyName)
                _StartLoad(Source);
        }

        /// <summary>
        /// The load starts after the code that set Source has run, so the settings of an object
        /// initializer apply to it.
        /// </summary>
        private void _StartLoad(ImageSource source)
        {
            if (source == null || source.IsEmpty)
                return;

            var context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => _ = _LoadAsync(source, context), null);
            else
                Task.Run(() => _LoadAsync(source, null));
        }

        private async Task _LoadAsync(ImageSource source, SynchronizationContext context)
        {
            byte[] data;
            LoadingResult loadingResult;
            try
            {
                switch (source)
                {
                    case UriImageSource uriSource:
                        var cacheDuration = CacheDuration > TimeSpan.Zero ? CacheDuration : (TimeSpan?) null;
                        data = await ImageService.Instance._FetchAsync(uriSource.Uri.AbsoluteUri, cacheDuration,
                            CacheType != CacheType.None, CancellationToken.None);
                        loadingResult = LoadingResult.Internet;
                        break;
                    case StreamImageSource streamSource:
                        using (var stream = await streamSource.Stream(CancellationToken.None))
                            data = StreamExtensions.ToByteArray(stream);
                        loadingResult = LoadingResult.Stream;
                        break;
                    case FileImageSource fileSource when File.Exists(fileSource.File):
                        data = File.ReadAllBytes(fileSource.File);
                        loadingResult = LoadingResult.File;
                        break;
                    default:
                        return;
                }
            }
            catch (Exception)
            {
                return;
            }

            var information = TaskParameter._Information(data);
            // A newer Source replaced this one while it loaded.
            if (information == null || !ReferenceEquals(source, Source))
                return;

            var args = new CachedImageEvents.SuccessEventArgs(information, loadingResult);
            if (context != null)
                context.Post(_ => Success?.Invoke(this, args), null);
            else
                Success?.Invoke(this, args);
        }
    }
}
