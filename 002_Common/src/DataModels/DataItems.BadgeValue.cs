/*
 * Copies a notification's type and value into a badge holder.
 */
using Common.Models;

namespace Common.DataModels
{
    public class BadgeValue
    {
        public NotificationType Type { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// Reads value without a null check, so a null notification throws NullReferenceException.
        /// </summary>
        public BadgeValue(NotificationItem value)
        {
            Value = value.Value;
            Type = value.NotificationType;
        }
    }
}
