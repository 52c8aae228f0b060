/*
 * Lists ad banner sizes; its single member takes the default value zero.
 */
namespace Common.Models
{
    public enum AdBannerSizeType
    {
        Size300X280
    }
}
