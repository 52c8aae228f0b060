/*
 * Normalizes image bytes with FFImageLoading. The input is copied into memory and its original
 * size is measured. When both sides are at least 500, the image is scaled to fit 2000 on both
 * sides and re-encoded as JPEG at quality 90; smaller images come back as the copied bytes.
 * _Stream turns a stream into a loader callback that copies it into a new rewound MemoryStream on
 * every call, so the same buffer can be measured and then decoded. Any exception yields null.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Helpers;
using FFImageLoading;
using FFImageLoading.Work;
using FFImageLoading.Transformations;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Gallery
{
    /// <summary>
    ///     Resize an image.
    /// </summary>
    public static class ImageUtils
    {
        private const int
            ImageQuality = 90; // The quality of the JPEG image. Accepted range is 1 (worst) to 100 (best).

        private const double MinWidthHeight = 500d;
        private const double MaxWidthHeight = 2000d;

        public static async Task<byte[]> Resize(Stream input)
        {
            Reports.Assert(input != null, typeof(ImageUtils), nameof(Resize), "input == null");

            if (input == null)
                return null;

            try
            {
                using var ms = new MemoryStream();
                if (input.CanSeek) input.Seek(0, SeekOrigin.Begin);
                await input.CopyToAsync(ms);

                var size = await Size(ms);

                // The size stays 0 when the Success callback did not run, which means the data
                // could not be read as an image.
                if (size.Width.Equals(0) || size.Height.Equals(0))
                    return null;

                // Both sides must be at least 500. With 4000x3000 the ratios are 0.5 and 0.667, so
                // 0.5 gives a target of 2000x1500. With 800x600 the ratio is 2.5, which also gives
                // a target of 2000x1500.
                if (size.Width >= MinWidthHeight && size.Height >= MinWidthHeight)
                {
                    var ratioX = MaxWidthHeight / size.Width;
                    var ratioY = MaxWidthHeight / size.Height;
                    var ratio = Math.Min(ratioX, ratioY);

                    // The cast truncates, so 1333.33 becomes 1333.
                    var newWidth = (int)(size.Width * ratio);
                    var newHeight = (int)(size.Height * ratio);

                    await using var image = await ImageService.Instance.LoadStream(_Stream(ms))
                        .DownSample(newWidth, newHeight)
                        .AsJPGStreamAsync(ImageQuality);

                    return image.ToByteArray();
                }

                if (ms.CanSeek) ms.Seek(0, SeekOrigin.Begin);

                return ms.ToByteArray();
            }
            catch (BadImageFormatException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<byte[]> Resize(byte[] input)
        {
            // Wraps the array in a MemoryStream and runs the stream overload.
            return await Resize(new MemoryStream(input));
        }

        public static async Task<Size> Size(Stream input)
        {
            Reports.Assert(input != null, typeof(ImageUtils), nameof(Size), "input == null");

            var width = 0d;
            var height = 0d;

            if (input == null)
                return new Size(width, height);

            // PreloadAsync loads the image only so that Success fires and copies the original
            // dimensions into the locals.
            await ImageService.Instance.LoadStream(_Stream(input))
                .Success((information, result) =>
                {
                    width = information.OriginalWidth;
                    height = information.OriginalHeight;
                }).PreloadAsync();

            return new Size(width, height);
        }

        private static Func<CancellationToken, Task<Stream>> _Stream(Stream input)
        {
            // Each call copies input again from its start; the cancellation token is checked only
            // before the copy begins.
            return cancellationToken =>
            {
                return Task.Run(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var memoryStream = new MemoryStream();

                    if (input.CanSeek) input.Seek(0, SeekOrigin.Begin);
                    input.CopyTo(memoryStream);

                    if (memoryStream.CanSeek) memoryStream.Seek(0, SeekOrigin.Begin);

                    return (Stream)memoryStream;
                }, cancellationToken);
            };
        }
    }
}
