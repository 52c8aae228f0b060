using System;
using Common.Models.Views.Crop.Enums;
using SkiaSharp;

namespace Common.Models.Views.Crop
{
    /// <summary>
    /// Bitmap helpers of the photo cropper: placing a bitmap in a rectangle and mirroring a photo.
    /// </summary>
    public static class BitmapExtensions
    {
        /// <summary>
        /// Draws the bitmap into dest, stretched and aligned as asked. What falls outside dest
        /// (UniformToFill, or None with a larger bitmap) is clipped.
        /// </summary>
        public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest,
            BitmapStretchType stretch, BitmapAlignmentType horizontal, BitmapAlignmentType vertical)
        {
            var display = CalculateDisplayRect(dest, bitmap.Width, bitmap.Height, stretch, horizontal, vertical);

            canvas.Save();
            canvas.ClipRect(dest);
            canvas.DrawBitmap(bitmap, display);
            canvas.Restore();
        }

        /// <summary>
        /// Where a bitmap of width × height lands in dest. For example a 200 × 100 bitmap in a
        /// 100 × 100 dest, Uniform and centred, takes (0, 25, 100, 75).
        /// </summary>
        public static SKRect CalculateDisplayRect(SKRect dest, float width, float height,
            BitmapStretchType stretch, BitmapAlignmentType horizontal, BitmapAlignmentType vertical)
        {
            if (stretch == BitmapStretchType.Fill || width <= 0 || height <= 0)
            {
                return dest;
            }

            var scale = 1f;

            switch (stretch)
            {
                case BitmapStretchType.Uniform:
                    scale = Math.Min(dest.Width / width, dest.Height / height);
                    break;

                case BitmapStretchType.UniformToFill:
                    scale = Math.Max(dest.Width / width, dest.Height / height);
                    break;
            }

            var displayWidth = width * scale;
            var displayHeight = height * scale;

            var left = dest.Left + _Offset(dest.Width - displayWidth, horizontal);
            var top = dest.Top + _Offset(dest.Height - displayHeight, vertical);

            return new SKRect(left, top, left + displayWidth, top + displayHeight);
        }

        /// <summary>
        /// Mirrors an encoded photo left to right (a front camera shot as others see it) and
        /// returns it as a JPEG.
        /// </summary>
        public static byte[] FlipHorizontally(byte[] bytes)
        {
            using var source = SKBitmap.Decode(bytes);

            if (source == null)
            {
                return bytes;
            }

            using var flipped = new SKBitmap(source.Info);
            using (var canvas = new SKCanvas(flipped))
            {
                canvas.Clear();
                // x becomes width - x.
                canvas.Scale(-1, 1, source.Width / 2f, 0);
                canvas.DrawBitmap(source, 0, 0);
            }

            using var data = flipped.Encode(SKEncodedImageFormat.Jpeg, 100);

            return data.ToArray();
        }

        private static float _Offset(float space, BitmapAlignmentType alignment)
        {
            switch (alignment)
            {
                case BitmapAlignmentType.Center:
                    return space / 2;

                case BitmapAlignmentType.End:
                    return space;

                default:
                    return 0;
            }
        }
    }
}
