/*
 * Refreshes the device position saved in PropertyStorage and reports whether that worked. It
 * checks the when-in-use location permission and asks for it if it is missing. It then takes
 * either a fresh low-accuracy fix or the last known one, and saves latitude and longitude as
 * invariant-culture strings. When permission is denied, nothing stored changes. When the lookup
 * fails or finds no location, the saved coordinates are removed.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Common.Models;
using Xamarin.Essentials;

namespace Common.Helpers
{
    public static class Geolocation
    {
        public static async Task<bool> Update(bool force = true)
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                if (status != PermissionStatus.Granted)
                {
                    return false;
                }
                try
                {
                    Location location;
                    // A forced update asks the platform for a new fix; otherwise the cached
                    // last-known location is used, and it can be null.
                    if (force)
                        location = await Xamarin.Essentials.Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Low));
                    else
                        location = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        _Update(location.Latitude, location.Longitude);
                        return true;
                    }
                }
                catch (FeatureNotSupportedException)
                {
                }
                catch (FeatureNotEnabledException)
                {
                }
                catch (PermissionException ex)
                {
                    _ = ex;
                    // Asks for permission again, but the call still falls through to the reset and
                    // returns false; a later call has to retry.
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                catch (Exception)
                {
                }
                // Reached when the location is null or any lookup exception was caught, so stale
                // coordinates are not left behind.
                _Reset();
            }
            catch (Exception ex)
            {
                // Only errors from the permission calls reach this catch; the stored coordinates
                // are left as they were.
                Reports.Exception(ex, null);
            }
            return false;
        }

        static void _Update(double? lat, double? lng)
        {
            PropertyStorage.GeolocationLat = _Value(lat);
            PropertyStorage.GeolocationLng = _Value(lng);
        }

        static void _Reset()
        {
            PropertyStorage.RemoveGeolocationLat();
            PropertyStorage.RemoveGeolocationLng();
        }

        /// <summary>
        /// Returns null for a missing value. Otherwise it formats the number with the invariant
        /// culture, so for example 48.1372 becomes "48.1372" whatever the device's locale.
        /// </summary>
        static string _Value(double? input)
        {
            if (!input.HasValue)
                return null;

            var result = input.Value.ToString(CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            return result.Replace(",", ".");
        }
    }
}
