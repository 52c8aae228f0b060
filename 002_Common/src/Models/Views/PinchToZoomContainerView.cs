/*
 * Lets the user pinch-zoom the single Content view inside this container and then drag it. The
 * pinch handler scales Content about its top-left corner (anchor 0,0) and shifts it with
 * TranslationX/Y so that the pinch point stays roughly in place; the pan handler moves the zoomed
 * Content. Both handlers share _xOffset/_yOffset, the translation saved when a gesture completes,
 * and the next gesture starts from those values. The pan recognizer is attached only while the
 * scale is above 1.
 */
using System;
using Xamarin.Forms;
using Common.Helpers;
using Xamarin.Essentials;

namespace Common.Models.Views
{
    public class PinchToZoomContainerView : ContentView
    {
        #region private properties

        double _xOffset = 0;
        double _yOffset = 0;

        PanGestureRecognizer _panGestureRecognizer;

        /// <summary>
        /// _currentScale builds up across pinches; _startScale is Content.Scale at the moment the
        /// current pinch began.
        /// </summary>
        double _currentScale = 1;
        double _startScale = 1;

        #endregion

        #region constructor

        public PinchToZoomContainerView()
        {
            _panGestureRecognizer = new PanGestureRecognizer();
            _panGestureRecognizer.PanUpdated += OnPanUpdated;

            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        #endregion

        #region pinching - zooming, panning, dragging

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                _startScale = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {

                // e.Scale is the change since the previous update, so each update adds its growth
                // weighted by the starting scale: at _startScale 2 and e.Scale 1.05, 0.1 is added.
                // Max keeps the scale at 1 or more; no upper limit is set.
                _currentScale += (e.Scale - 1) * _startScale;
                _currentScale = Math.Max(1, _currentScale);

                var renderedX = Content.X + _xOffset;
                var deltaX = renderedX / Width;
                var deltaWidth = Width / (Content.Width * _startScale);
                var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                var renderedY = Content.Y + _yOffset;
                var deltaY = renderedY / Height;
                var deltaHeight = Height / (Content.Height * _startScale);
                var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // The shift is the pinch origin's share of the width times the total scale change
                // since the pinch began: with width 300, originX 0.5 and scale going from 1 to
                // 1.2, the target is _xOffset - 30.
                var targetX = _xOffset - (originX * Content.Width) * (_currentScale - _startScale);
                var targetY = _yOffset - (originY * Content.Height) * (_currentScale - _startScale);

                // Clamp is given the range -Width*(scale-1) to 0, which at scale 2 and width 300
                // is -300 to 0.
                Content.TranslationX = targetX.Clamp(-Content.Width * (_currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (_currentScale - 1), 0);

                Content.Scale = _currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                _xOffset = Content.TranslationX;
                _yOffset = Content.TranslationY;
            }

            // This check runs for every status, so the pan recognizer is added as soon as the
            // scale passes 1 and is removed once the scale is back at 1; the Contains checks stop
            // it being added twice.
            if (_currentScale > 1)
            {
                if (!GestureRecognizers.Contains(_panGestureRecognizer))
                    GestureRecognizers.Add(_panGestureRecognizer);
            }
            else
            {
                if (GestureRecognizers.Contains(_panGestureRecognizer))
                    GestureRecognizers.Remove(_panGestureRecognizer);
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // The translation is capped only at 0, so Content cannot be dragged right of
                    // or below its origin; no lower bound is applied here.
                    Content.TranslationX = Math.Min(0, _xOffset + e.TotalX);
                    Content.TranslationY = Math.Min(0, _yOffset + e.TotalY);
                    break;

                case GestureStatus.Completed:
                    _xOffset = Content.TranslationX;
                    _yOffset = Content.TranslationY;
                    break;
            }
        }

        #endregion
    }
}
