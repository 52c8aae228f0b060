/*
 * Kinds of badge counter, numbered from zero up to 25 without gaps, so each value maps to exactly
 * one name and None is the default of an unset field.
 */
namespace Common.Models
{
    public enum BadgeType
    {
        None = 0,
        Messages = 1,
        Stats = 2,
        Newsfeed = 3,
        FriendshipRequests = 4,
        Comments = 5,
        GalleryRequests = 6,
        FriendshipOnline = 7,

        /// <summary>
        /// Values from 8 onward continue the same sequence, so a cast integer from 0 to 25 always
        /// matches one member.
        /// </summary>
        PhotoCompetition = 8,
        QuestionGame = 9,
        WouldLikeGame= 10,
        TaggingGame= 11,
        PerfectCoupleGame= 12,
        Christmas = 13,
        EroclubMessages = 14,
        AroundMe = 15,
        HolidayGameLove = 16,
        Watchers = 17,
        ProfileVotes=18,
        QuestionGameNew = 19,
        UnseenMembers = 20,
        QuestionGameMutual = 21,
        UnreadMessageChats = 22,
        UnreadMessageRequests = 23,
        OnlineMembers = 24,
        MessageRequests = 25
    }
}
