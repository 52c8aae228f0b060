/*
 * Checks ImageUtils.Resize on the app's thread. A 4000×3000 PNG must come back as a JPEG whose
 * longer side is 2000. Bytes that are not an image must give null.
 */
using System.IO;
using Common.Models.Gallery;
using SkiaSharp;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The photo uploads' resize: ImageUtils through the image service (decode, scale, JPEG).
    /// </summary>
    [Collection("App")]
    public class ImageUtilsTests
    {
        private readonly AppFixture _app;

        public ImageUtilsTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Resize_ScalesTheLongerSideTo2000AsJpegAndRefusesWhatIsNoImage()
        {
            byte[] png;
            using (var bitmap = new SKBitmap(4000, 3000))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                png = data.ToArray();

            var resized = _app.Run(() => _app.Await(ImageUtils.Resize(png)));

            using (var codec = SKCodec.Create(new MemoryStream(resized)))
            {
                Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
                // The longer side 4000 becomes 2000, a factor of 0.5, so the height 3000 × 0.5
                // becomes 1500 and the aspect ratio is kept.
                Assert.Equal(2000, codec.Info.Width);
                Assert.Equal(1500, codec.Info.Height);
            }

            // Three arbitrary bytes cannot be decoded, so Resize returns null.
            Assert.Null(_app.Run(() => _app.Await(ImageUtils.Resize(new byte[] { 1, 2, 3 }))));
        }
    }
}
