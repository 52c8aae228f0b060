/*
 * Builds the app's URLs and keeps per-screen filter parameters. Format is the common end point: it
 * merges device metadata and a one-time ads id into the request's own Params, sorts and encodes
 * them, and joins them to the host and path. Service, Auth and FullVersion only set a token, host
 * or origin before calling it. The filter methods keep a static map from a prefix to a
 * RouteParams, and Filter overlays the stored set on a caller's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Common.Helpers;
using Common.Models.Service;

namespace Common.Models.Route
{
    public static class Router
    {
        public const string PrefixDefault = "Default";

        public const string PrefixMember = "Member";

        public const string PrefixSubscription = "Subscription";

        public const string PrefixAround = "Around";

        public const string PrefixMembersByTag = "MembersByTag";

        public const string PrefixMessage = "Message";

        public const string PrefixAlbum = "Album";

        public const string PrefixFriendship = "Friendship";

        public const string PrefixNewsfeed = "Newsfeed";

        public const string PrefixPhotoCompetition = "PhotoCompetition";

        public const string PrefixGalleryRequests = "GalleryRequests";

        public const string KeyParamFromFilter = "fromfilter";

        public const string KeyParamPage = "page";

        public const string KeyParamPageSize = "perpage";

        public const string KeyParamType = "type";

        public const string KeyParamSex = "lytis";

        public const string KeyParamAgeFrom = "amzius";

        public const string KeyParamAgeTo = "amzius2";

        public const string KeyParamLocation = "vietove";

        public const string KeyParamLocationDisplay = "vietovep";

        public const string KeyParamOnline = "prisijunge";

        public const string KeyParamSeriousRelantionship = "rimti";

        public const string KeyParamUnanswered = "neatsakytos";

        public const string KeyParamFriends = "draugai";

        public const string KeyParamArchive = "archyvas";

        public const string KeyParamTag = "pomegis";

        public const string KeyParamTagSearch = "pomegis2";

        public const string KeyParamName = "vardas";

        public const string KeyParamPhoto = "nuotrauka";

        public const string KeyParamInterestedIn = "domina";

        public const string KeyParamZodiac = "zodiakas";

        public const string KeyParamFamily = "seima";

        public const string KeyParamKids = "vaikai";

        public const string KeyParamHeight = "ugis";

        public const string KeyParamBody = "sudejimas";

        public const string KeyParamEyes = "akys";

        public const string KeyParamHair = "plaukai";

        public const string KeyParamEducation = "issilavinimas";

        public const string KeyParamSmoking = "rukymas";

        public const string KeyParamAlcohol = "alkoholi";

        public const string KeyAdsId = "ads_id";

        public const string KeyOs = "_os";

        public const string KeyVersion = "_ver";

        public const string KeyGeolocationLat = "_lat";

        public const string KeyGeolocationLng = "_lng";

        public const string KeyApp = "_app";

        public const string KeyContentType = "_ct";

        public const string KeyToken = "_token";

        public const string KeyUserAgent = "_ua";

        private const string KeyTheme = "_theme";

        private const string KeyParamIdent = "ident";

        private const string KeyParamUrl = "url";

        private const string KeyOrigin = "origin";

        private const string SchemeHttps = "https";

        /// <summary>
        /// Set by SetFilter and read by FilterUpdated, which can clear it, so a caller can tell
        /// whether a filter was stored since it last checked.
        /// </summary>
        private static DateTime? _updated;

        /// <summary>
        /// Shared by all callers for the app's lifetime; keys are prefixes such as PrefixMessage.
        /// </summary>
        private static readonly Dictionary<string, RouteParams> FilterData = new Dictionary<string, RouteParams>();

        public static string Url(RouteRequest req)
        {
            return Format(req);
        }

        /// <summary>
        /// Skips device metadata and uses the given token; Set replaces any _ct or _token already
        /// present, and req.Params itself is changed.
        /// </summary>
        public static string Service(RouteRequest req, string token)
        {
            if (req.Params == null)
            {
                req.Params = new RouteParams();
            }

            req.Params.Set(KeyContentType, "json");
            req.Params.Set(KeyToken, token);

            return Format(req, false);
        }

        /// <summary>
        /// Same as the token overload, but it reads DeviceTokenModel.Token and includes metadata by
        /// default.
        /// </summary>
        public static string Service(RouteRequest req, bool meta = true)
        {
            if (req.Params == null)
            {
                req.Params = new RouteParams();
            }

            req.Params.Set(KeyContentType, "json");
            req.Params.Set(KeyToken, DeviceTokenModel.Token);

            return Format(req, meta);
        }

        /// <summary>
        /// Overwrites any host on the request with a fixed host built with the https scheme.
        /// </summary>
        public static string FullVersion(RouteRequest req)
        {
            req.Host = StringHelpers.FixSchema("//ax.valdetec.lt", SchemeHttps);

            return Format(req);
        }

        /// <summary>
        /// Points the request at a separate account host built with the http scheme and adds the
        /// host name of Settings.Host as origin. Params must be non-null here.
        /// </summary>
        public static string Auth(RouteRequest req, bool meta = true)
        {
            req.Host = StringHelpers.FixSchema("//mano.valdetec.lt", "http");
            req.Params.Set(KeyOrigin, new Uri(Settings.Host).Host);

            return Format(req, meta);
        }

        /// <summary>
        /// The target url is base64-url encoded so it travels as a single query value, and Secured
        /// true makes Format switch to https when the host has no explicit port.
        /// </summary>
        public static string Authorized(string ident, string url, bool meta = true)
        {
            var args = new RouteParams()
                .Set(KeyParamIdent, ident)
                .Set(KeyParamUrl, StringHelpers.ToBase64UrlString(url));

            return Auth(new RouteRequest("account/redirect/encoded", args, null, null, true), meta);

        }

        /// <summary>
        /// Secured stays false, so Format keeps the scheme Auth chose.
        /// </summary>
        public static string Deauthorized(string url)
        {
            var args = new RouteParams().Set(KeyParamUrl, StringHelpers.ToBase64UrlString(url));

            return Auth(new RouteRequest("account/redirect/guest/encoded", args), true);
        }

        /// <summary>
        /// Case-insensitive prefix test; an empty url or match gives false.
        /// </summary>
        public static bool StartsWith(string url, string match)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(match))
            {
                return false;
            }

            url = url.ToLower();
            match = match.ToLower();

            return url.StartsWith(match);
        }

        /// <summary>
        /// Matches the ad click path anywhere in the lowercased url.
        /// </summary>
        public static bool IsAdHost(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            url = url.ToLower();

            return url.Contains("//rkl.valdetec.lt/rkl/click.cfm");
        }

        /// <summary>
        /// Unlike StartsWith, this check is case-sensitive.
        /// </summary>
        public static bool IsAppSchema(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            return url.StartsWith("dr://", StringComparison.Ordinal);
        }

        /// <summary>
        /// Writes into req.Params, so a request formatted twice keeps the values added the first
        /// time. Keys are sorted and only values are encoded: with meta false and no ads id, Params
        /// {b=1, a="x y"} give the query "a=x+y&amp;b=1". Any ads id is sent even when meta is
        /// false.
        /// </summary>
        public static string Format (RouteRequest req, bool meta = true)
        {
            if (req.Params == null)
            {
                req.Params = new RouteParams();
            }

            if (meta)
            {
                req.Params.Set(KeyOs, Settings.Os, true);
                req.Params.Set(KeyVersion, Settings.AppVersion, true);
                req.Params.Set(KeyApp, "valdetec", true);

                // Removing the theme when dark mode is off keeps a request that was formatted
                // before from carrying a stale "dark" value.
                if (PropertyStorage.IsDarkModeEnabled)
                {
                    req.Params.Set(KeyTheme, "dark", true);
                }
                else
                {
                    req.Params.Remove(KeyTheme);
                }

                var lat = PropertyStorage.GeolocationLat;
                if (!string.IsNullOrEmpty(lat))
                {
                    req.Params.Set(KeyGeolocationLat, lat, true);
                }

                var lng = PropertyStorage.GeolocationLng;
                if (!string.IsNullOrEmpty(lng))
                {
                    req.Params.Set(KeyGeolocationLng, lng, true);
                }

                var user_agent = DeviceInfo.Details();
                if (!string.IsNullOrEmpty(user_agent))
                {
                    req.Params.Set(KeyUserAgent, user_agent, true);
                }
            }

            var adsid = PropertyStorage.AdsId;
            if (!string.IsNullOrEmpty(adsid))
            {
                // Clearing the stored id first means only this one URL carries it.
                PropertyStorage.AdsId = string.Empty;
                req.Params.Set(KeyAdsId, adsid, true);
            }

            var pstr = string.Join("&", req.Params
                .OrderBy(x => x.Key)
                .Select(x => x.Key + "=" + WebUtility.UrlEncode(x.Value))); 

            // Port -1 leaves the port out of the address, which keeps the scheme's default port. A
            // host with a port of its own (the server of StringHelpers.ServerUrlVariable) keeps
            // its port and scheme.
            var host = new Uri(req.Host ?? Settings.Host);
            // Path replaces any path the host had, and UriBuilder adds the "?" before the query.
            var builder = new UriBuilder(host)
            {
                Path = req.Path,
                Query = pstr,
                Port = host.IsDefaultPort ? -1 : host.Port
            };

            if (req.Secured && host.IsDefaultPort)
            {
                builder.Scheme = SchemeHttps;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Replaces the whole stored set for prefix, or only clears it when data is null, and
        /// stamps _updated. The given instance itself is stored, so later changes to it show in the
        /// filter.
        /// </summary>
        public static void SetFilter(string prefix, RouteParams data)
        {
            ResetFilter(prefix);
            
            if (data != null)
            {
                FilterData.Add(prefix, data);
            }

            _updated = DateTime.Now;
        }

        /// <summary>
        /// Only stamps _updated when the prefix had to be created; a null value leaves the key
        /// removed, since Set adds nothing for null.
        /// </summary>
        public static void UpdateFilter(string prefix, string key, object value)
        {
            if (!FilterData.ContainsKey(prefix))
            {
                SetFilter(prefix, new RouteParams());
            }

            if (FilterData[prefix].ContainsKey(key))
            {
                FilterData[prefix].Remove(key);
            }

            FilterData[prefix].Set(key, value, true);
        }

        /// <summary>
        /// Leaves _updated as it was.
        /// </summary>
        public static void ResetFilter(string prefix)
        {
            if (FilterData.ContainsKey(prefix))
            {
                FilterData.Remove(prefix);
            }
        }

        public static DateTime? FilterUpdated(bool reset = false)
        {
            var result = _updated;

            if (reset)
            {
                _updated = null;
            }

            return result;
        }

        /// <summary>
        /// Returns a new list and changes neither input. The caller's data is copied first, keeping
        /// only the last value of a repeated key; then every key the stored filter holds is removed
        /// and all stored entries are appended, repeats included. For example, data {page=2,
        /// lytis=1} with a stored {lytis=3} gives {page=2, lytis=3}.
        /// </summary>
        public static RouteParams Filter(string prefix, RouteParams data = null)
        {
            var result = new RouteParams();

            if (data != null)
            {
                foreach (var item in data)
                {
                    result.Set(item.Key, item.Value);
                }
            }

            if (!FilterData.ContainsKey(prefix))
            {
                return result;
            }

			foreach (var item in FilterData[prefix].ToList())
            {
                if (result.ContainsKey(item.Key))
                {
                    result.Remove(item.Key);
                }
            }

			foreach (var item in FilterData[prefix].ToList())
            {
                result.Set(item.Key, item.Value, false);
            }

            return result;
        }
    }
}
