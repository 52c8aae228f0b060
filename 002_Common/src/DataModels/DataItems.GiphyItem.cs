/*
 * Adds pixel width and height to a UrlItem.
 */
namespace Common.DataModels
{
    public class GiphyItem : UrlItem
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
