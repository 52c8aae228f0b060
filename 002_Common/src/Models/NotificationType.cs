/*
 * Notification styles: None as zero, then Red and White.
 */
namespace Common.Models
{
    public enum NotificationType
    {
        None = 0,
        Red = 1,
        White = 2
    }
}
