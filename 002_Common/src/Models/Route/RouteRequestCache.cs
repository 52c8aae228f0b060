using System;

namespace Common.Models.Route
{
    public class RouteRequestCache
    {
        /// <summary>
        /// The lifetimes are one hour, one minute, three seconds and one day.
        /// </summary>
        public static readonly TimeSpan CacheValidity = new TimeSpan(1, 0, 0);

        public static readonly TimeSpan ShortCacheValidity = new TimeSpan(0, 1, 0);

        public static readonly TimeSpan InstantCacheValidity = new TimeSpan(0, 0, 3);

        public static readonly TimeSpan LongCacheValidity = new TimeSpan(1, 0, 0, 0);

        /// <summary>
        /// Expires is null when no lifetime is given; the database cache then skips the request.
        /// </summary>
        public RouteRequestCache(RouterRequestCacheKey key, TimeSpan? expires = null, long? id = null)
        {
            Key = key;
            PrimaryKey = id;
            Expires = expires;
        }

        public RouterRequestCacheKey Key { get; set; }

        public TimeSpan? Expires { get; set; }

        public long? PrimaryKey { get; set; }
    }
}
