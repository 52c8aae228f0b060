/*
 * Subscription target kinds with gaps; Album 5, Gallery 6 and PhotoCompetition 8 match
 * GalleryLikeType's codes.
 */
namespace Common.Models
{
    public enum SubscriptionType
    {
        Photo = 1,
        Newsfeed = 2,
        Album = 5,
        Gallery = 6,
        AngelDevil = 7,
        PhotoCompetition = 8
    }
}
