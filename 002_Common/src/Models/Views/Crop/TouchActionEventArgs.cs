using System;
using Common.Models.Views.Crop.Enums;
using Xamarin.Forms;

namespace Common.Models.Views.Crop
{
    /// <summary>
    /// One step of one finger: which finger (Id), what happened and where, in the view's units.
    /// </summary>
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        /// <summary>
        /// True while the finger touches the screen.
        /// </summary>
        public bool IsInContact { get; }
    }
}
