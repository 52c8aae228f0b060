// Stand-in for the device's build of Xamarin.Essentials: Geolocation. The host's position is
// the HOST_LOCATION environment variable, "lat,lng" with a dot as the decimal mark; unset, there
// is no position (null).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public static class Geolocation
    {
        public const string LocationVariable = "HOST_LOCATION";

        /// <summary>
        /// The request is ignored: unlike the library, no accuracy or timeout applies, and the
        /// answer comes at once.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) =>
            Task.FromResult(_Current());

        public static Task<Location> GetLastKnownLocationAsync() =>
            Task.FromResult(_Current());

        private static Location _Current()
        {
            var parts = (Environment.GetEnvironmentVariable(LocationVariable) ?? string.Empty).Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
            {
                return new Location(lat, lng);
            }

            return null;
        }
    }
}
