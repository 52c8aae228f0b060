/*
 * Describes a crop rectangle by its size and its X, Y offset.
 */
namespace Common.DataModels
{
    class CropPhotoItem
    {
        /// <summary>
        /// Parameters come width and height first, then x and y, so callers must not pass them in
        /// property order.
        /// </summary>
        public CropPhotoItem(int width, int height, int x, int y)
        {
            Width = width;
            Height = height;
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
