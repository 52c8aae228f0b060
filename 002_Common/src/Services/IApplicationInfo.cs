/*
 * Platform app services: a bundle string, the font scale, the orientation, setting or removing the
 * app badge count, clearing notifications, and styling.
 */
using Common.Models;

namespace Common.Services
{
    public interface IApplicationInfo
    {
        string Bundle();
        double GetFontScale();

        DeviceOrientations GetOrientation();

        void SetBadge(int count);
        void RemoveBadge();

        void ClearNotifications();

        void Style();
    }
}
