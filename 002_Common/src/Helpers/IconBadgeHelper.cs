/*
 * Sets or clears the app icon badge count through the platform's IApplicationInfo service.
 */
using Xamarin.Forms;
using Common.Services;

namespace Common.Helpers
{
    public static class IconBadgeHelper
    {
        public static void Set(int count)
        {
            DependencyService.Get<IApplicationInfo>().SetBadge(count);
        }

        public static void Remove()
        {
            DependencyService.Get<IApplicationInfo>().RemoveBadge();
        }
    }
}
