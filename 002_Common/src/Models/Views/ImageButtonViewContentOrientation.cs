/*
 * Assembly-internal orientation of image button content, Horizontal zero and Vertical one.
 */
namespace Common.Models.Views
{
    internal enum ImageButtonViewContentOrientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
