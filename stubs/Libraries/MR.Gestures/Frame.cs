// Stand-in for the MR.Gestures package: Xamarin.Forms' Frame with the gesture events
// (IGestureAwareElement). It keeps all of Xamarin.Forms' own behaviour.
using System;

namespace MR.Gestures
{
    /// <summary>
    /// Xamarin.Forms.Frame that raises Tapped, DoubleTapped and LongPressing.
    /// </summary>
    public class Frame : Xamarin.Forms.Frame, IGestureAwareElement
    {
        public event EventHandler<TapEventArgs> Tapped;

        public event EventHandler<TapEventArgs> DoubleTapped;

        public event EventHandler<LongPressEventArgs> LongPressing;

        public void RaiseTapped()
        {
            Tapped?.Invoke(this, new TapEventArgs());
        }

        public void RaiseDoubleTapped()
        {
            DoubleTapped?.Invoke(this, new TapEventArgs());
        }

        public void RaiseLongPressing()
        {
            LongPressing?.Invoke(this, new LongPressEventArgs());
        }
    }
}
