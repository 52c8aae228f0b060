using System;
using System.Collections.Generic;
using Common.Models.Views.Crop.Enums;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Common.Models.Views.Crop
{
    /// <summary>
    /// Shows a photo with a crop frame of a fixed aspect ratio over it. A finger on a corner
    /// resizes the frame (the opposite corner stays put), a finger inside it moves it, a pinch
    /// scales it. The frame never leaves the photo and never gets smaller than the minimum size
    /// (or the photo, if that is smaller).
    /// </summary>
    public class PhotoCropperCanvasView : SKCanvasView
    {
        /// <summary>
        /// How near a corner (in the view's units) a touch grabs it.
        /// </summary>
        private const float CornerTouchRadius = 40;
        private const float CornerLength = 30;
        private const float FrameStrokeWidth = 2;
        private const float CornerStrokeWidth = 6;

        private readonly SKSize _minimumSize;
        private readonly float _aspectRatio;

        /// <summary>
        /// Fingers holding the frame, by touch id.
        /// </summary>
        private readonly Dictionary<long, _Drag> _drags = new Dictionary<long, _Drag>();

        private SKRect _rect;
        private Point _panStart;

        /// <summary>
        /// The photo being cropped, in its own pixels.
        /// </summary>
        public SKBitmap Bitmap { get; set; }

        /// <summary>
        /// The crop frame in the photo's pixels.
        /// </summary>
        public SKRect CropRect => _rect;

        /// <summary>
        /// A new bitmap holding the part of the photo inside the frame.
        /// </summary>
        public SKBitmap CroppedBitmap
        {
            get
            {
                var source = SKRectI.Round(_rect);
                source.Intersect(new SKRectI(0, 0, Bitmap.Width, Bitmap.Height));

                var cropped = new SKBitmap(Math.Max(1, source.Width), Math.Max(1, source.Height));

                using (var canvas = new SKCanvas(cropped))
                {
                    canvas.Clear();
                    canvas.DrawBitmap(Bitmap, source, new SKRect(0, 0, cropped.Width, cropped.Height));
                }

                return cropped;
            }
        }

        /// <param name="bitmap">Photo to crop</param>
        /// <param name="size">Smallest frame, in the photo's pixels</param>
        /// <param name="aspectRatio">Width of the frame divided by its height</param>
        public PhotoCropperCanvasView(SKBitmap bitmap, Size size, float aspectRatio)
        {
            Bitmap = bitmap;
            _minimumSize = new SKSize((float)size.Width, (float)size.Height);
            _aspectRatio = aspectRatio > 0 ? aspectRatio : 1;
            _rect = _InitialRect();

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            // Without a touch effect a one-finger pan moves the frame from its centre.
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += _OnPanUpdated;
            GestureRecognizers.Add(pan);

            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += _OnPinchUpdated;
            GestureRecognizers.Add(pinch);
        }

        /// <summary>
        /// Takes a new photo (e.g. turned), puts the frame back in its middle and repaints.
        /// </summary>
        public void InvalidateSurface(SKBitmap bitmap)
        {
            Bitmap = bitmap;
            _drags.Clear();
            _rect = _InitialRect();
            InvalidateSurface();
        }

        #region touch

        /// <summary>
        /// Handles one touch step, with the location in the view's units.
        /// </summary>
        public void OnTouch(object sender, TouchActionEventArgs args)
        {
            var point = _ToBitmap(args.Location);

            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    var corner = _CornerAt(args.Location);

                    if (corner >= 0)
                    {
                        _drags[args.Id] = new _Drag(corner, SKPoint.Empty);
                    }
                    else if (_rect.Contains(point))
                    {
                        _drags[args.Id] = new _Drag(-1, new SKPoint(point.X - _rect.Left, point.Y - _rect.Top));
                    }

                    break;

                case TouchActionType.Moved:
                    if (!_drags.TryGetValue(args.Id, out var drag))
                    {
                        break;
                    }

                    _rect = drag.Corner >= 0
                        ? _ResizeFromCorner(drag.Corner, point)
                        : _MoveTo(point.X - drag.Offset.X, point.Y - drag.Offset.Y);

                    InvalidateSurface();
                    break;

                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                case TouchActionType.Exited:
                    _drags.Remove(args.Id);
                    break;
            }
        }

        private void _OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _panStart = _ToView(new SKPoint(_rect.MidX, _rect.MidY));
                    OnTouch(this, new TouchActionEventArgs(e.GestureId, TouchActionType.Pressed, _panStart, true));
                    break;

                case GestureStatus.Running:
                    OnTouch(this, new TouchActionEventArgs(e.GestureId, TouchActionType.Moved, new Point(_panStart.X + e.TotalX, _panStart.Y + e.TotalY), true));
                    break;

                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    OnTouch(this, new TouchActionEventArgs(e.GestureId, TouchActionType.Released, _panStart, false));
                    break;
            }
        }

        private void _OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            // e.Scale is the change since the last update, so it is applied step by step.
            if (e.Status == GestureStatus.Running)
            {
                _rect = _Resize((float)(_rect.Width * e.Scale));
                InvalidateSurface();
            }
        }

        #endregion

        #region frame math

        /// <summary>
        /// The largest frame of the ratio that fits in the photo, centred.
        /// </summary>
        private SKRect _InitialRect()
        {
            var width = _MaximumWidth();
            var height = width / _aspectRatio;
            var left = (Bitmap.Width - width) / 2;
            var top = (Bitmap.Height - height) / 2;

            return new SKRect(left, top, left + width, top + height);
        }

        private float _MaximumWidth()
        {
            return Math.Min(Bitmap.Width, Bitmap.Height * _aspectRatio);
        }

        /// <summary>
        /// The minimum width that keeps both minimum sides, but no more than fits in the photo.
        /// </summary>
        private float _MinimumWidth()
        {
            return Math.Min(Math.Max(_minimumSize.Width, _minimumSize.Height * _aspectRatio), _MaximumWidth());
        }

        /// <summary>
        /// Corners are numbered clockwise from the top left: 0 top left, 1 top right, 2 bottom
        /// right, 3 bottom left. The corner follows point while the opposite one stays; the side
        /// that moves more decides the size.
        /// </summary>
        private SKRect _ResizeFromCorner(int corner, SKPoint point)
        {
            var right = corner == 1 || corner == 2;
            var bottom = corner == 2 || corner == 3;

            var fixedX = right ? _rect.Left : _rect.Right;
            var fixedY = bottom ? _rect.Top : _rect.Bottom;

            var width = Math.Max(right ? point.X - fixedX : fixedX - point.X,
                (bottom ? point.Y - fixedY : fixedY - point.Y) * _aspectRatio);

            // Room left in the photo towards the moving corner.
            var maximum = Math.Min(right ? Bitmap.Width - fixedX : fixedX,
                (bottom ? Bitmap.Height - fixedY : fixedY) * _aspectRatio);
            var minimum = Math.Min(_MinimumWidth(), maximum);

            width = Math.Max(minimum, Math.Min(maximum, width));
            var height = width / _aspectRatio;

            var left = right ? fixedX : fixedX - width;
            var top = bottom ? fixedY : fixedY - height;

            return new SKRect(left, top, left + width, top + height);
        }

        /// <summary>
        /// Moves the frame to a new top-left corner, kept inside the photo.
        /// </summary>
        private SKRect _MoveTo(float left, float top)
        {
            left = Math.Max(0, Math.Min(Bitmap.Width - _rect.Width, left));
            top = Math.Max(0, Math.Min(Bitmap.Height - _rect.Height, top));

            return new SKRect(left, top, left + _rect.Width, top + _rect.Height);
        }

        /// <summary>
        /// Resizes the frame around its centre, then pushes it back inside the photo.
        /// </summary>
        private SKRect _Resize(float width)
        {
            width = Math.Max(_MinimumWidth(), Math.Min(_MaximumWidth(), width));
            var height = width / _aspectRatio;

            var left = Math.Max(0, Math.Min(Bitmap.Width - width, _rect.MidX - width / 2));
            var top = Math.Max(0, Math.Min(Bitmap.Height - height, _rect.MidY - height / 2));

            return new SKRect(left, top, left + width, top + height);
        }

        private int _CornerAt(Point location)
        {
            var corners = _Corners(_rect);

            for (var i = 0; i < corners.Length; i++)
            {
                var corner = _ToView(corners[i]);
                var dx = corner.X - location.X;
                var dy = corner.Y - location.Y;

                if (Math.Sqrt(dx * dx + dy * dy) <= CornerTouchRadius)
                {
                    return i;
                }
            }

            return -1;
        }

        private static SKPoint[] _Corners(SKRect rect)
        {
            return new[]
            {
                new SKPoint(rect.Left, rect.Top),
                new SKPoint(rect.Right, rect.Top),
                new SKPoint(rect.Right, rect.Bottom),
                new SKPoint(rect.Left, rect.Bottom)
            };
        }

        /// <summary>
        /// Where the photo is shown, in the view's units: fitted whole and centred.
        /// </summary>
        private SKRect _DisplayRect()
        {
            var width = (float)(Width > 0 ? Width : WidthRequest);
            var height = (float)(Height > 0 ? Height : HeightRequest);

            return BitmapExtensions.CalculateDisplayRect(new SKRect(0, 0, Math.Max(width, 0), Math.Max(height, 0)),
                Bitmap.Width, Bitmap.Height, BitmapStretchType.Uniform, BitmapAlignmentType.Center, BitmapAlignmentType.Center);
        }

        private SKPoint _ToBitmap(Point location)
        {
            var display = _DisplayRect();
            var scale = display.Width > 0 ? Bitmap.Width / display.Width : 1;

            return new SKPoint((float)(location.X - display.Left) * scale, (float)(location.Y - display.Top) * scale);
        }

        private Point _ToView(SKPoint point)
        {
            var display = _DisplayRect();
            var scale = Bitmap.Width > 0 ? display.Width / Bitmap.Width : 1;

            return new Point(display.Left + point.X * scale, display.Top + point.Y * scale);
        }

        #endregion

        #region paint

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Black);

            if (Bitmap != null)
            {
                // The surface is in pixels, the frame math in the view's units.
                var pixels = Width > 0 ? (float)(e.Info.Width / Width) : 1;

                canvas.Save();
                canvas.Scale(pixels);

                var display = _DisplayRect();
                canvas.DrawBitmap(Bitmap, display);

                var topLeft = _ToView(new SKPoint(_rect.Left, _rect.Top));
                var bottomRight = _ToView(new SKPoint(_rect.Right, _rect.Bottom));
                var frame = new SKRect((float)topLeft.X, (float)topLeft.Y, (float)bottomRight.X, (float)bottomRight.Y);

                // The photo outside the frame is dimmed.
                using (var shade = new SKPath { FillType = SKPathFillType.EvenOdd })
                using (var paint = new SKPaint { Color = new SKColor(0, 0, 0, 160), Style = SKPaintStyle.Fill })
                {
                    shade.AddRect(display);
                    shade.AddRect(frame);
                    canvas.DrawPath(shade, paint);
                }

                using (var paint = new SKPaint { Color = SKColors.White, Style = SKPaintStyle.Stroke, StrokeWidth = FrameStrokeWidth, IsAntialias = true })
                {
                    canvas.DrawRect(frame, paint);

                    // Thick L marks on the corners show where to grab.
                    paint.StrokeWidth = CornerStrokeWidth;
                    var length = Math.Min(CornerLength, Math.Min(frame.Width, frame.Height) / 2);

                    canvas.DrawLine(frame.Left, frame.Top, frame.Left + length, frame.Top, paint);
                    canvas.DrawLine(frame.Left, frame.Top, frame.Left, frame.Top + length, paint);
                    canvas.DrawLine(frame.Right, frame.Top, frame.Right - length, frame.Top, paint);
                    canvas.DrawLine(frame.Right, frame.Top, frame.Right, frame.Top + length, paint);
                    canvas.DrawLine(frame.Right, frame.Bottom, frame.Right - length, frame.Bottom, paint);
                    canvas.DrawLine(frame.Right, frame.Bottom, frame.Right, frame.Bottom - length, paint);
                    canvas.DrawLine(frame.Left, frame.Bottom, frame.Left + length, frame.Bottom, paint);
                    canvas.DrawLine(frame.Left, frame.Bottom, frame.Left, frame.Bottom - length, paint);
                }

                canvas.Restore();
            }

            base.OnPaintSurface(e);
        }

        #endregion

        /// <summary>
        /// A finger holding a corner (0–3), or the frame itself (-1) at Offset from its top left.
        /// </summary>
        private readonly struct _Drag
        {
            public _Drag(int corner, SKPoint offset)
            {
                Corner = corner;
                Offset = offset;
            }

            public int Corner { get; }

            public SKPoint Offset { get; }
        }
    }
}
