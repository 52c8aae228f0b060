/*
 * Describes an album attachment of a feed entry: the album id and name, whether the album is new,
 * and its photos as key and value pairs.
 */
using System.Collections.Generic;

namespace Common.DataModels
{
    public class NewsfeedAttachmentTypeAlbum
    {
        public int AlbumId { get; set; }
        public string AlbumName { get; set; }
        public bool NewAlbum { get; set; }
        public List<NewsFeedAlbumPhoto> Photos { get; set; }
    }

    public class NewsFeedAlbumPhoto
    {
        /// <summary>
        /// Key is an integer and Value its matching string.
        /// </summary>
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
