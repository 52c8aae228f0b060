/*
 * Bundles one album photo with a page of its comment threads and two flags for reading and writing
 * comments.
 */
namespace Common.DataModels
{
    public class AlbumPhotoItem
    {
        public AlbumListItem Item { get; set; }
        public GenericPaginator<ThreadListItem> Comments { get; set; }
        public bool CanWriteComments { get; set; }
        public bool CanReadComments { get; set; }
    }
}
