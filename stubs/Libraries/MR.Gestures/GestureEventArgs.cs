// Stand-in for the MR.Gestures package: the arguments of its gesture events. The app's handlers
// take them but read nothing from them.
using System;

namespace MR.Gestures
{
    /// <summary>
    /// Arguments of the Tapped and DoubleTapped events.
    /// </summary>
    public class TapEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of the LongPressing event.
    /// </summary>
    public class LongPressEventArgs : TapEventArgs
    {
    }
}
