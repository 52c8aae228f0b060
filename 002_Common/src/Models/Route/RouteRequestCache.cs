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
        /// Expires always has a value when created here, even though the property type allows null.
        /// </summary>
        public RouteRequestCache(RouterRequestCacheKey key, TimeSpan expires, long? pk = null)
        {
            Key = key;
            PrimaryKey = pk;
            Expires = expires;
        }

        public RouterRequestCacheKey Key { get; set; }

        public TimeSpan? Expires { get; set; }

        public long? PrimaryKey { get; set; }
    }
}
