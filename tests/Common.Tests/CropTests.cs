/*
 * Tests the crop helpers against bitmaps drawn in code: how a bitmap is placed in a rectangle, how
 * it is drawn, how the crop frame moves and resizes under touch, what bitmap the frame yields, and
 * the horizontal flip. The helpers at the end do the shared work. _TwoColours builds a
 * red-and-blue test photo. _Cropper returns a view laid out at the photo's own size. _Touch feeds
 * simulated touch events into OnTouch. _AssertRect compares edges to two decimal places. Each test
 * builds its own objects, so no state passes between tests.
 */
using Common.Models.Views.Crop;
using Common.Models.Views.Crop.Enums;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The photo cropper's placing and frame rules (Pages/Account/CropPage): a 1000 × 1000 photo,
    /// the page's 500 × 750 smallest frame and a 2:3 frame.
    /// </summary>
    public class CropTests
    {
        /// <summary>
        /// On a 1000 × 1000 photo the tallest frame with this ratio is 666.67 wide and 1000 high.
        /// </summary>
        private const float Ratio = 2f / 3f;

        [Fact]
        public void CalculateDisplayRect_FitsFillsAndAligns()
        {
            var dest = new SKRect(0, 0, 100, 100);

            // Uniform scales 200 × 100 by min(100/200, 100/100) = 0.5 to 100 × 50, and centring
            // puts its top at (100 - 50) / 2 = 25.
            Assert.Equal(new SKRect(0, 25, 100, 75), BitmapExtensions.CalculateDisplayRect(dest, 200, 100, BitmapStretchType.Uniform, BitmapAlignmentType.Center, BitmapAlignmentType.Center));
            // UniformToFill scales by the larger factor, 1, so the image stays 200 × 100 and
            // centring puts its left edge at (100 - 200) / 2 = -50, past the target.
            Assert.Equal(new SKRect(-50, 0, 150, 100), BitmapExtensions.CalculateDisplayRect(dest, 200, 100, BitmapStretchType.UniformToFill, BitmapAlignmentType.Center, BitmapAlignmentType.Center));
            // The same 100 × 50 image, pushed to the bottom by End vertically: top 100 - 50 = 50.
            Assert.Equal(new SKRect(0, 50, 100, 100), BitmapExtensions.CalculateDisplayRect(dest, 200, 100, BitmapStretchType.Uniform, BitmapAlignmentType.Start, BitmapAlignmentType.End));
            // None keeps the native 10 × 10. End horizontally gives left 100 - 10 = 90, and Start
            // vertically gives top 0.
            Assert.Equal(new SKRect(90, 0, 100, 10), BitmapExtensions.CalculateDisplayRect(dest, 10, 10, BitmapStretchType.None, BitmapAlignmentType.End, BitmapAlignmentType.Start));
            // Fill ignores the aspect and returns the target rectangle itself.
            Assert.Equal(dest, BitmapExtensions.CalculateDisplayRect(dest, 200, 100, BitmapStretchType.Fill, BitmapAlignmentType.Center, BitmapAlignmentType.Center));
        }

        [Fact]
        public void DrawBitmap_UniformCentredLeavesBandsEmpty()
        {
            // A 2 × 1 bitmap: the left pixel is red and the right pixel is blue.
            using var bitmap = _TwoColours(2, 1);
            using var target = new SKBitmap(4, 4);

            using (var canvas = new SKCanvas(target))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(bitmap, new SKRect(0, 0, 4, 4), BitmapStretchType.Uniform, BitmapAlignmentType.Center, BitmapAlignmentType.Center);
            }

            // A 2 × 1 bitmap in a 4 × 4 square fills rows 1 and 2 only.
            Assert.Equal(0, target.GetPixel(0, 0).Alpha);
            Assert.Equal(0, target.GetPixel(3, 3).Alpha);
            // Scaled by 2, the left source pixel covers columns 0–1 and the right one covers
            // columns 2–3, so (0, 1) is red and (3, 2) is blue.
            Assert.Equal(SKColors.Red, target.GetPixel(0, 1));
            Assert.Equal(SKColors.Blue, target.GetPixel(3, 2));
        }

        [Fact]
        public void Cropper_StartsWithTheLargestCentredFrame()
        {
            var cropper = _Cropper();

            // Height is the limit: 1000 high gives 666.67 wide, centred at x = 500, so the left
            // edge is 166.67.
            _AssertRect(new SKRect(500 - 1000 * Ratio / 2, 0, 500 + 1000 * Ratio / 2, 1000), cropper.CropRect);
        }

        [Fact]
        public void Cropper_CornerDragKeepsRatioOppositeCornerAndMinimum()
        {
            var cropper = _Cropper();
            // Saved so the later assertions can check that the top left corner stays put.
            var left = cropper.CropRect.Left;

            // The bottom right corner is pulled up and left; the top left one stays.
            _Touch(cropper, TouchActionType.Pressed, cropper.CropRect.Right, cropper.CropRect.Bottom);
            // The expected frame takes its height, 900, from the touch's y and its width, 900 ×
            // 2/3 = 600, from the ratio, and not from the touch's x, which is only 400 to the
            // right of the left edge.
            _Touch(cropper, TouchActionType.Moved, left + 400, 900);
            _Touch(cropper, TouchActionType.Released, left + 400, 900);

            _AssertRect(new SKRect(left, 0, left + 600, 900), cropper.CropRect);

            // Pulled further than the 500 × 750 minimum, it stops there.
            _Touch(cropper, TouchActionType.Pressed, cropper.CropRect.Right, cropper.CropRect.Bottom);
            // This point would give a tiny frame. The expected 500 × 750 is the minimum size
            // passed to the constructor, which is itself 2:3.
            _Touch(cropper, TouchActionType.Moved, left + 10, 10);
            _Touch(cropper, TouchActionType.Released, left + 10, 10);

            _AssertRect(new SKRect(left, 0, left + 500, 750), cropper.CropRect);
        }

        [Fact]
        public void Cropper_MovesInsideThePhotoOnly()
        {
            var cropper = _Cropper();

            // (500, 500) lies inside the centred frame (166.67 to 833.33), so the press starts a
            // move rather than a corner drag.
            _Touch(cropper, TouchActionType.Pressed, 500, 500);
            // A 400 leftward move would put the left edge at -233.33. The expected rectangle is
            // clamped at 0 and keeps the frame's size.
            _Touch(cropper, TouchActionType.Moved, 100, 500);
            _Touch(cropper, TouchActionType.Released, 100, 500);

            _AssertRect(new SKRect(0, 0, 1000 * Ratio, 1000), cropper.CropRect);

            // A touch outside the frame moves nothing.
            _Touch(cropper, TouchActionType.Pressed, 900, 500);
            // After the move the frame ends at x = 666.67, so 900 is outside it. No Released is
            // sent, and the frame still has not moved.
            _Touch(cropper, TouchActionType.Moved, 990, 500);

            _AssertRect(new SKRect(0, 0, 1000 * Ratio, 1000), cropper.CropRect);
        }

        [Fact]
        public void Cropper_CroppedBitmapIsTheFramedPart()
        {
            var cropper = _Cropper();

            // Frame moved to the left edge: two thirds of the photo, red then blue at the middle.
            _Touch(cropper, TouchActionType.Pressed, 500, 500);
            // A 500 leftward move is clamped, leaving the frame at x 0 to 666.67.
            _Touch(cropper, TouchActionType.Moved, 0, 500);
            _Touch(cropper, TouchActionType.Released, 0, 500);

            using var cropped = cropper.CroppedBitmap;

            // The 666.67-wide frame gives a bitmap 667 pixels wide.
            Assert.Equal(667, cropped.Width);
            Assert.Equal(1000, cropped.Height);
            // x = 10 falls in the photo's red left half, and x = 600 falls past its midpoint at
            // 500, in the blue half.
            Assert.Equal(SKColors.Red, cropped.GetPixel(10, 500));
            Assert.Equal(SKColors.Blue, cropped.GetPixel(600, 500));
        }

        [Fact]
        public void Cropper_NewBitmapResetsTheFrame()
        {
            var cropper = _Cropper();

            // Passing a new bitmap both replaces Bitmap and recomputes the frame for the new size.
            cropper.InvalidateSurface(_TwoColours(1200, 800));

            Assert.Equal(1200, cropper.Bitmap.Width);
            // Height limits again: 800 high gives 533.33 wide, centred at x = 600, so the left
            // edge is 333.33.
            _AssertRect(new SKRect(600 - 800 * Ratio / 2, 0, 600 + 800 * Ratio / 2, 800), cropper.CropRect);
        }

        [Fact]
        public void FlipHorizontally_MirrorsThePhoto()
        {
            using var bitmap = _TwoColours(64, 32);
            // FlipHorizontally takes encoded image bytes, so the test photo is first encoded as
            // PNG.
            using var png = bitmap.Encode(SKEncodedImageFormat.Png, 100);

            // The result is encoded bytes too, and decoding them checks that the size is kept.
            using var flipped = SKBitmap.Decode(BitmapExtensions.FlipHorizontally(png.ToArray()));

            Assert.Equal(64, flipped.Width);
            Assert.Equal(32, flipped.Height);
            // JPEG is lossy: the colours are compared roughly.
            Assert.True(flipped.GetPixel(4, 16).Blue > 200 && flipped.GetPixel(4, 16).Red < 60);
            // After mirroring, the red half is on the right, so x = 60 should read red.
            Assert.True(flipped.GetPixel(60, 16).Red > 200 && flipped.GetPixel(60, 16).Blue < 60);
        }

        /// <summary>
        /// Laid out at the photo's size, so the view's units and the photo's pixels are the same.
        /// </summary>
        private static PhotoCropperCanvasView _Cropper()
        {
            // The Size argument is the smallest frame the user can drag to, as the corner-drag
            // test shows.
            var cropper = new PhotoCropperCanvasView(_TwoColours(1000, 1000), new Size(500, 750), Ratio);
            cropper.Layout(new Rectangle(0, 0, 1000, 1000));
            return cropper;
        }

        private static void _Touch(PhotoCropperCanvasView cropper, TouchActionType type, double x, double y)
        {
            // The last argument is true for press and move and false for release. The id is always
            // 1, so every touch counts as the same finger.
            cropper.OnTouch(cropper, new TouchActionEventArgs(1, type, new Point(x, y), type != TouchActionType.Released));
        }

        private static void _AssertRect(SKRect expected, SKRect actual)
        {
            // Edges derived from the 2/3 ratio are fractions such as 166.666…, so they are
            // compared to 2 decimal places.
            Assert.Equal(expected.Left, actual.Left, 2);
            Assert.Equal(expected.Top, actual.Top, 2);
            Assert.Equal(expected.Right, actual.Right, 2);
            Assert.Equal(expected.Bottom, actual.Bottom, 2);
        }

        /// <summary>
        /// Left half red, right half blue.
        /// </summary>
        private static SKBitmap _TwoColours(int width, int height)
        {
            // The caller owns and disposes the returned bitmap.
            var bitmap = new SKBitmap(width, height);

            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint())
            {
                paint.Color = SKColors.Red;
                // Dividing by 2f splits the photo at x = 500 for the 1000-wide photo and at x =
                // 600 for the 1200-wide one.
                canvas.DrawRect(new SKRect(0, 0, width / 2f, height), paint);
                paint.Color = SKColors.Blue;
                canvas.DrawRect(new SKRect(width / 2f, 0, width, height), paint);
            }

            return bitmap;
        }
    }
}
