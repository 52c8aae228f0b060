// Stand-in for the FFImageLoading package: the fluent load request that ImageService starts.
// The image is really read, decoded with SkiaSharp, scaled and encoded as JPEG.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        private readonly Func<CancellationToken, Task<byte[]>> _source;
        private readonly LoadingResult _loadingResult;
        private int _downSampleWidth;
        private int _downSampleHeight;
        private Action<ImageInformation, LoadingResult> _success;

        internal TaskParameter(Func<CancellationToken, Task<byte[]>> source, LoadingResult loadingResult)
        {
            _source = source;
            _loadingResult = loadingResult;
        }

        /// <summary>
        /// Size the image is scaled to by AsJPGStreamAsync: both sides given gives exactly that
        /// size; one side given (the other 0) keeps the aspect ratio.
        /// </summary>
        public TaskParameter DownSample(int width = 0, int height = 0)
        {
            _downSampleWidth = width;
            _downSampleHeight = height;

            return this;
        }

        /// <summary>
        /// Called with the image's original pixel size once it has been read and decoded.
        /// </summary>
        public TaskParameter Success(Action<ImageInformation, LoadingResult> action)
        {
            _success = action;

            return this;
        }

        /// <summary>
        /// Starts reading the image (into the cache, for a URL) and returns the running load.
        /// </summary>
        public ImageLoaderTask Preload()
        {
            return new ImageLoaderTask(PreloadAsync());
        }

        /// <summary>
        /// Reads and decodes the image, then calls Success. A source that can't be read or decoded
        /// ends the task without calling Success.
        /// </summary>
        public async Task PreloadAsync()
        {
            byte[] data;
            try
            {
                data = await _source(CancellationToken.None);
            }
            catch (Exception)
            {
                return;
            }

            var information = _Information(data);
            if (information != null)
                _success?.Invoke(information, _loadingResult);
        }

        /// <summary>
        /// Reads and decodes the image, calls Success, scales it to the DownSample size and
        /// returns it JPEG-encoded at the given quality (1 to 100), positioned at its start.
        /// </summary>
        public async Task<Stream> AsJPGStreamAsync(int quality = 90)
        {
            var data = await _source(CancellationToken.None);

            using var bitmap = data == null ? null : SKBitmap.Decode(data);
            if (bitmap == null)
                throw new BadImageFormatException("The image could not be decoded.");

            _success?.Invoke(new ImageInformation { OriginalWidth = bitmap.Width, OriginalHeight = bitmap.Height },
                _loadingResult);

            var width = _downSampleWidth;
            var height = _downSampleHeight;
            if (width <= 0 && height > 0)
                width = (int) Math.Round((double) bitmap.Width * height / bitmap.Height);
            else if (height <= 0 && width > 0)
                height = (int) Math.Round((double) bitmap.Height * width / bitmap.Width);

            var scaled = bitmap;
            if (width > 0 && height > 0 && (width != bitmap.Width || height != bitmap.Height))
                scaled = bitmap.Resize(new SKImageInfo(width, height), SKFilterQuality.High)
                         ?? throw new BadImageFormatException("The image could not be scaled.");

            try
            {
                using var image = SKImage.FromBitmap(scaled);
                using var encoded = image.Encode(SKEncodedImageFormat.Jpeg, quality);

                return new MemoryStream(encoded.ToArray());
            }
            finally
            {
                if (scaled != bitmap)
                    scaled.Dispose();
            }
        }

        /// <summary>
        /// The decoded size of the image, or null when the data is not an image SkiaSharp reads.
        /// </summary>
        internal static ImageInformation _Information(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;

            using var skData = SKData.CreateCopy(data);
            using var codec = SKCodec.Create(skData);
            if (codec == null)
                return null;

            return new ImageInformation { OriginalWidth = codec.Info.Width, OriginalHeight = codec.Info.Height };
        }
    }
}
