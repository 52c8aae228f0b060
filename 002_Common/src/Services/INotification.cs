/*
 * Checks whether notifications are enabled and whether settings are available, and opens those
 * settings.
 */
namespace Common.Services
{
    public interface INotification
    {
        bool IsEnabled();
        bool IsSettingsAvailable();
        void OpenSettings();
    }
}
