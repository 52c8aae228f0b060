/*
 * Delegate shape for touch action events, taking a sender and TouchActionEventArgs.
 */
namespace Common.Models.Views.Crop
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
