// The photos members upload (profile, album, competition entry, thread): kept as sent, by the
// name the server gives them, and drawn with SkiaSharp at the size an image address asks.
using System;
using System.Linq;
using SkiaSharp;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// Keeps the uploaded photo under its name; under the state's lock.
        /// </summary>
        private static void _KeepPhoto(string name, byte[] data)
        {
            _store.Photos[name] = data;
        }

        /// <summary>
        /// The kept photo whose name ends the file name (after a size prefix), or null.
        /// </summary>
        private static byte[] _KeptPhoto(string name)
        {
            lock (_store.Gate)
            {
                return _store.Photos.FirstOrDefault(x => name.EndsWith(x.Key, StringComparison.Ordinal)).Value;
            }
        }

        /// <summary>
        /// The photo scaled to cover width x height and cropped to its middle, as a JPEG, blurred
        /// by sigma when above 0; unsized (0), the photo as sent.
        /// </summary>
        private static byte[] _Fitted(byte[] data, int width, int height, float sigma)
        {
            using var source = SKBitmap.Decode(data);
            if (width <= 0 || height <= 0 || source == null)
                return data;

            width = Math.Clamp(width, 1, 2000);
            height = Math.Clamp(height, 1, 2000);
            var scale = Math.Max((float)width / source.Width, (float)height / source.Height);
            using var surface = SKSurface.Create(new SKImageInfo(width, height));
            using var paint = new SKPaint { FilterQuality = SKFilterQuality.Medium, ImageFilter = sigma > 0 ? SKImageFilter.CreateBlur(sigma, sigma) : null };
            surface.Canvas.DrawBitmap(source, SKRect.Create((width - source.Width * scale) / 2, (height - source.Height * scale) / 2, source.Width * scale, source.Height * scale), paint);
            using var image = surface.Snapshot();
            using var encoded = image.Encode(SKEncodedImageFormat.Jpeg, 90);
            return encoded.ToArray();
        }
    }
}
