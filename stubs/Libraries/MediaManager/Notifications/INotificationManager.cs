// Stand-in for the MediaManager package: the player's notification on the phone.
namespace MediaManager.Notifications
{
    public interface INotificationManager
    {
        bool Enabled { get; set; }
    }

    internal class NotificationManager : INotificationManager
    {
        public bool Enabled { get; set; } = true;
    }
}
