/*
 * Start, Center and End alignment of a bitmap, numbered zero to two.
 */
namespace Common.Models.Views.Crop.Enums
{
    public enum BitmapAlignmentType
    {
        Start = 0,
        Center = 1,
        End = 2
    }
}
