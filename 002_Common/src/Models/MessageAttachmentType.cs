namespace Common.Models
{
    /// <summary>
    /// MessageSummary is negative and ordering is not numeric; keep values explicit.
    /// </summary>
    public enum MessageAttachmentType
    {
        MessageSummary = -1,
        None = 0,

        /// <summary>
        /// A plain text message carries no attachment, so it shares None's value.
        /// </summary>
        Message = None,
        Link = 1,
        Photo = 2,
        Kiss = 3,
        Gift = 4,
        Ad = 5,
        Test = 6,
        Sticker = 7,
        AlbumRequest = 8,
        DontWantToCommunicate = 9,

        /// <summary>
        /// These values are out of order and sit above the rest; never renumber them.
        /// </summary>
        VideoConfirmMatched = 36,
        Hidden = 37,
        PhotoV2 = 38,
        Translate = 39,
        PaidAlbum = 10,
        QuestionGameMutualVote = 11,
        Giphy = 20,
        UnsafePhoto = 21,
        FriendshipRequest = 22,
        FriendshipRequestAnswered = 23,
        FriendshipRequestCanceled = 24,
        FriendshipResponse = 25,
        GameButtons = 26,
        BeMineMutualVote = 27,
        WouldLikeMutualVote = 28,
        Audio = 30,
        RateConversationButtons = 34,
        RateConversationAnswered = 35,

        /// <summary>
        /// System and Video are numbered nowhere in the code; they take values no other type uses.
        /// </summary>
        System = 12,
        Video = 13
    }
}
