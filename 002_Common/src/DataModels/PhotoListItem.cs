/*
 * A photo list entry holds either a photo string or an album. Each constructor sets one of the two
 * and leaves the other null, so callers can tell which kind they have.
 */
namespace Common.DataModels
{
    public class PhotoListItem
    {
        public PhotoListItem(string photo)
        {
            Photo = photo;
        }

        public PhotoListItem(AlbumListItem album)
        {
            Album = album;
        }

        public string Photo { get; set; }
        public AlbumListItem Album { get; set; }
    }
}
