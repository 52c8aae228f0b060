// Stand-in for the SkiaSharp.Views.Forms package: a view painted with SkiaSharp. There is no
// screen here, so each paint goes to a raster SKSurface of the view's size (one pixel a unit).
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints the view now: makes a raster surface of its laid-out size (else its requested
        /// size) and calls OnPaintSurface. A view without a positive size is not painted.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int) Math.Ceiling(Width > 0 ? Width : WidthRequest);
            var height = (int) Math.Ceiling(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0)
                return;

            var info = new SKImageInfo(width, height);
            using var surface = SKSurface.Create(info);
            if (surface == null)
                return;

            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        /// <summary>
        /// A view that is laid out at a new size is painted again.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
