/*
 * Lazily created singleton over the CacheItem table, which stores response bytes keyed by URL and
 * grouped by a cache-key name and an optional primary key. Saving replaces any row with the same
 * URL. Callers read by URI, list rows that are long past their expiry, and drop rows by group, or
 * by group and primary key, one row at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models.Db.Objects;
using Common.Models.Route;

namespace Common.Models.Db
{
    public class CacheDbModel : BaseDbModel
    {
        private static volatile CacheDbModel _instance;
        private static readonly object Locker = new object();

        /// <summary>
        /// Double-checked locking: the volatile field lets reads skip the lock once the instance
        /// exists, and the second check inside the lock makes sure only one instance is built.
        /// </summary>
        public static CacheDbModel Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                lock (Locker)
                {
                    if (_instance == null)
                    {
                        _instance = new CacheDbModel();
                    }
                }

                return _instance;
            }
        }

        public Task<CacheItem> ReadAsync(Uri uri)
        {
            var url = uri.ToString();
            return Database.Table<CacheItem>().Where(x => x.Url == url).FirstOrDefaultAsync();
        }

        public Task<List<CacheItem>> ExpiredAsync(int limit = 100)
        {
            // Only whole days of LongCacheValidity count. With 7 days, a row is listed only after
            // it has been expired for more than 7 days. Take runs before OrderByDescending, so up
            // to limit rows are picked first and then sorted newest first.
            var date = DateTime.UtcNow.AddDays(-RouteRequestCache.LongCacheValidity.Days);
            return Database.Table<CacheItem>().Where(x => x.Expires < date).Take(limit).OrderByDescending(x=> x.Expires).ToListAsync();
        }

        public Task<List<CacheItem>> AllAsync(RouterRequestCacheKey key, long? pk = null)
        {
            // Groups are stored as the enum member's name.
            var pkey = _Key(key);
            var request = Database.Table<CacheItem>().Where(x => x.Key == pkey);

            if (pk != null)
            {
                request = request.Where(x => x.PrimaryKey == pk);
            }

            return request.ToListAsync();
        }

        public Task SaveAsync(Uri uri, byte[] response, string contentType, RouteRequestCache cache)
        {
            // A null Expires adds zero seconds, so the row is already expired when it is saved.
            return Database.InsertOrReplaceAsync(new CacheItem
            {
                Url = uri.ToString(),
                Response = response,
                ContentType = contentType,
                Key = _Key(cache.Key),
                PrimaryKey = cache.PrimaryKey,
                Expires = DateTime.UtcNow.Add(cache.Expires ?? TimeSpan.FromSeconds(0))
            });
        }

        public async Task DropAsync(IEnumerable<RouterRequestCacheKey> keys)
        {
            foreach (var key in keys)
            {
                await DropAsync(key);
            }
        }

        /// <summary>
        /// With pk null every row of the group is deleted; an empty result returns without work.
        /// </summary>
        public async Task DropAsync(RouterRequestCacheKey key, long? pk = null)
        {
            var items = await AllAsync(key, pk);

            if (items == null || !items.Any())
                return;

            foreach (var item in items)
            {
                await DeleteAsync(item);
            }
        }

        public async Task RestoreAsync()
        {
            await ReCreateTablesAsync();
        }

        public Task<int> DeleteAsync(CacheItem item) => Database.DeleteAsync(item);

        private static string _Key(RouterRequestCacheKey key)
        {
            // Enum.GetName returns null for a value that is not defined in the enum.
            return Enum.GetName(typeof(RouterRequestCacheKey), key);
        }
    }
}
