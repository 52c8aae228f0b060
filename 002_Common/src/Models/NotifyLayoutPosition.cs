/*
 * Vertical placement choices for a notify layout: Top, Center and Bottom, zero to two.
 */
namespace Common.Models
{
    public enum NotifyLayoutPosition
    {
        Top = 0,
        Center = 1,
        Bottom = 2
    }
}
