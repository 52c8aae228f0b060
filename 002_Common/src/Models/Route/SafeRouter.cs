/*
 * Holds eight string constants, each starting with an underscore, for OS, version, latitude,
 * longitude, app, content type, token and user agent.
 */
namespace Common.Models.Route
{
    public static class SafeRouter
    {
        public const string KeyOs = "_os";
        public const string KeyVersion = "_ver";
        public const string KeyGeolocationLat = "_lat";
        public const string KeyGeolocationLng = "_lng";
        public const string KeyApp = "_app";
        public const string KeyContentType = "_ct";
        /// <summary>
        /// As const fields, these values are copied into calling assemblies when they are compiled.
        /// </summary>
        public const string KeyToken = "_token";
        public const string KeyUserAgent = "_ua";

    }
}
