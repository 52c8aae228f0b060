/*
 * Extends the generic paginator of album items with a public album count and an album permission
 * status. MessagePack writes members by property name, including those from the base class.
 */
using Common.Models;

namespace Common.DataModels
{
    using MessagePack;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Xamarin.Essentials;

    [MessagePackObject(true)]
    public class PhotoListPaginator : GenericPaginator<AlbumListItem>
    {
        public int PublicAlbumCount { get; set; }
        public AlbumPermissionStatus PermissionStatus { get; set; }
    }
}
