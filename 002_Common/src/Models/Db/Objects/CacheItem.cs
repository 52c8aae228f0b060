/*
 * SQLite row for one cached response. The URL is the primary key, and the group key, the primary
 * key and the expiry are indexed for lookups.
 */
using System;
using SQLite;

namespace Common.Models.Db.Objects
{
    public class CacheItem
    {
        [PrimaryKey] public string Url { get; set; }
        [Indexed] public string Key { get; set; }
        [Indexed] public long? PrimaryKey { get; set; }
        public byte[] Response { get; set; }
        public string ContentType { get; set; }
        [Indexed] public DateTime Expires { get; set; }
    }
}
