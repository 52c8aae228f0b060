/*
 * Names a photo attachment and gives its width and height in whole numbers.
 */
namespace Common.DataModels
{
    public class PhotoAttachmentItem
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
