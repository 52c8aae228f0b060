/*
 * Likeable gallery item kinds whose codes 1, 5, 6 and 8 line up with SubscriptionType's codes for
 * photo, album, gallery and photo competition.
 */
namespace Common.Models
{
    public enum GalleryLikeType
    {
        Photo = 1,
        Album = 5,
        MemberGallery = 6,
        PhotoCompetitionPhoto = 8
    }
}
