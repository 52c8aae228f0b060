/*
 * Touch phases numbered implicitly from zero, Entered through Cancelled, in declared order.
 */
namespace Common.Models.Views.Crop.Enums
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
