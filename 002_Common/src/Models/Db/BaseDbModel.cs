/*
 * Base for SQLite-backed models: opens a read-write, shared-cache connection to a local database
 * file named after the app version, creating the file and the CacheItem table if they are missing.
 */
using System.Threading.Tasks;
using Common.Helpers;
using Common.Models.Db.Objects;
using SQLite;
using Xamarin.Forms;

namespace Common.Models.Db
{
    public class BaseDbModel
    {
        protected readonly SQLiteAsyncConnection Database;
        private const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;

        protected BaseDbModel()
        {
            // With the version in the file name, each app version works on its own database file.
            var path = DependencyService.Get<IFileHelper>().GetLocalFilePath($"App.{Settings.AppVersion}.db3");
            Database = new SQLiteAsyncConnection(path, Flags);
            // Wait blocks the constructor until the table exists, so subclasses can query right
            // away.
            Database.CreateTableAsync<CacheItem>().Wait();
        }

        protected async Task ReCreateTablesAsync()
        {
            // Dropping and then recreating the table leaves it empty.
            await Database.DropTableAsync<CacheItem>();
            await Database.CreateTableAsync<CacheItem>();
        }
    }
}
