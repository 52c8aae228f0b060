/*
 * One notification with its badge type, notification type and value, written by MessagePack under
 * property names.
 */
using Common.Models;

namespace Common.DataModels
{
    [MessagePack.MessagePackObject(true)]
    public class NotificationItem
    {
        public BadgeType Type { get; set; }

        public NotificationType NotificationType { get; set; }
        /// <summary>
        /// Value can hold any object, while IntValue is a nullable integer alongside it.
        /// </summary>
        public object Value { get; set; }
        public int? IntValue { get; set; }
    }
}
