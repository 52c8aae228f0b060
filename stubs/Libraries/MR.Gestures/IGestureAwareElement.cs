// Stand-in for the MR.Gestures package: what its views add to Xamarin.Forms' own. There is no
// renderer here to recognise gestures, so the host or a test raises them through these methods.
using System;

namespace MR.Gestures
{
    /// <summary>
    /// A view with the gesture events of MR.Gestures.
    /// </summary>
    public interface IGestureAwareElement
    {
        event EventHandler<TapEventArgs> Tapped;

        event EventHandler<TapEventArgs> DoubleTapped;

        event EventHandler<LongPressEventArgs> LongPressing;

        /// <summary>
        /// Raises Tapped, as when the user taps the view once.
        /// </summary>
        void RaiseTapped();

        /// <summary>
        /// Raises DoubleTapped, as when the user taps the view twice.
        /// </summary>
        void RaiseDoubleTapped();

        /// <summary>
        /// Raises LongPressing, as when the user holds a finger on the view.
        /// </summary>
        void RaiseLongPressing();
    }
}
