/*
 * Cache key identifiers numbered from zero to 42 without gaps, with None as the default, so every
 * integer in that range casts to exactly one key.
 */
namespace Common.Models
{
    public enum RouterRequestCacheKey
    {
        None = 0,
        AccountProfile = 1,
        AccountProfileTag = 2,
        Navigation = 3,
        Badge = 4,
        Gift = 5,
        Game = 6,
        Comment = 7,
        FriendshipFollowed = 8,
        FriendshipFriend = 9,
        FriendshipInvite = 10,
        FriendshipOnline = 11,
        FriendshipAccept = 12,
        FriendshipReject = 13,
        GalleryRequest = 14,
        GalleryNewest = 15,
        GalleryTop = 16,
        GalleryProfile = 17,
        GalleryProfileAlbum = 18,
        StatsWatcher = 19,
        StatsVoting = 20,
        PhotoCompetitionGoing = 21,
        PhotoCompetitionGoingPhoto = 22,
        PhotoCompetitionNewest = 23,
        PhotoCompetitionNewestPhoto = 24,
        PhotoCompetitionOld = 25,
        PhotoCompetitionOldPhoto = 26,
        /// <summary>
        /// Message list keys 27 to 30 cover all, important, unread and profile, while the
        /// not-answered and game lists come later as 41 and 42.
        /// </summary>
        MessageAll = 27,
        MessageImportant = 28,
        MessageUnread = 29,
        MessageProfile = 30,
        MemberProfile = 31,
        MemberProfileFriend = 32,
        MemberProfileTag = 33,
        MemberAll = 34,
        MemberPopular = 35,
        MemberOnline = 36,
        MemberNewest = 37,
        MemberBirthday = 38,
        MemberLocation = 39,
        MemberAround = 40,
        /// <summary>
        /// These two message keys follow MemberAround, so the numeric order does not group keys by
        /// their name prefix.
        /// </summary>
        MessageNotAnswered = 41,
        MessageGame = 42,
    }
}
