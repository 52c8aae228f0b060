/*
 * Newsfeed item kinds numbered one to three, so zero matches no member.
 */
namespace Common.Models
{
    public enum NewsfeedDataType
    {
        Link = 1,
        Photo = 2,
        Album = 3
    }
}
