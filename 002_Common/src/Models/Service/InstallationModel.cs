/*
 * Calls the installation endpoints for banners, the token, ping, badges and social configuration.
 * Only Token is logged, and it is logged before its request. UpdateBadges is the one method that
 * changes shared state: it writes fetched notifications into BadgeStorage.Instance and can also
 * hand them to a callback.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using MessagePack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    public class InstallationModel : BaseModel
    {
        public static async Task<Dictionary<AdBannerSizeType, string>> Banners()
        {
            var url = Router.Service(new RouteRequest("installation/banners"));
            return await Get<Dictionary<AdBannerSizeType, string>>(url);
        }

        public static async Task<string> Token()
        {
            string url = Router.Service(new RouteRequest("installation/token"));
            Reports.Call(typeof(InstallationModel), "Token", url, "Nusiųsti telefono identifikacinį kodą (tokeną)");
            return await Get<string>(url);
        }

        public static async Task<GenericContainer<string>> Ping()
        {
            var req = new RouteRequest("installation/ping");
            string url = Router.Service(req);

            return await Get<GenericContainer<string>>(url);
        }

        public static async Task UpdateBadges(bool resetUpdatedAt, BadgeScope scope = BadgeScope.All, Action<List<NotificationItem>> loadedCallback = null)
        {
            // resetUpdatedAt is sent under the key forceReload.
            var param = new RouteParams()
                    .Set("forceReload", resetUpdatedAt)
                    .Set("scope", scope);

            // The parameters produced by Router.Filter("Message") are merged into the badge
            // request.
            param.AddRange(Router.Filter("Message"));

            // The request carries a cache entry under the Badge key with InstantCacheValidity.
            var req = new RouteRequest("installation/badges", param, new RouteRequestCache(RouterRequestCacheKey.Badge, RouteRequestCache.InstantCacheValidity));
            string url = Router.Service(req);

            var data = await Get<List<NotificationItem>>(url);

            // A null response leaves storage unchanged and skips the callback.
            if (data == null)
                return;

            // Items with a null Value are left out of storage. ToDictionary throws if two
            // remaining items share a Type.
            var add = data.Where(x => x.Value != null).ToDictionary(x => x.Type, x => x);

            // The callback runs before storage is updated and receives the full list, including
            // items with a null Value.
            loadedCallback?.Invoke(data);
            BadgeStorage.Instance.Update(add);
        }

        public static async Task<SocialConfigurationItem> SocialConfiguration()
        {
            string url = Router.Service(new RouteRequest("installation/social"));
            return await Get<SocialConfigurationItem>(url);
        }
    }
}
