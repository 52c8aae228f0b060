/*
 * Gallery photo list layouts: horizontal, vertical or grid, numbered zero to two.
 */
namespace Common.Models.Views
{
    public enum GalleryPhotoListType
    {
        Horizontal = 0,
        Vertical = 1,
        Grid = 2
    }
}
