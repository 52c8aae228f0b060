/*
 * Holds the push device token in PropertyStorage. On Android, for a signed-in user with no token
 * yet, it fetches one through the IGoogle service.
 */
using Common.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Models
{
    public static class DeviceTokenModel
    {
        public static void Set(string input)
        {
            PropertyStorage.Token = input;
        }

        public static string Token => PropertyStorage.Token;

        public static async Task EnsureTokenExists()
        {
            // Android token updater
            if (Settings.Os == "android" && Auth.IsAuthenticated && String.IsNullOrEmpty(PropertyStorage.Token))
            {
                try
                {
                    PropertyStorage.Token = await DependencyService.Get<Services.IGoogle>().GetToken();
                }
                catch (Exception e)
                {
                    // A failed fetch is reported and leaves the token empty, so the next call
                    // tries again.
                    Reports.Exception(new Exception($"Couldn't retrieve the device token: {e.Message}"), null);
                }
            }
        }
    }
}
