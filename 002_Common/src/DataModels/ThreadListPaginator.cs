using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// A page of the inbox with the folder counters. Keys continue after the base's 0-8 and leave
    /// 9 unused (ThreadListPaginatorFormatter). Never reuse the base keys.
    /// </summary>
    [MessagePackObject(false)]
    public class ThreadListPaginator : GenericPaginatorIndexedKeys<ThreadListItem>
    {
        [Key(10)]
        public MemberListItem SuggestedMember { get; set; }
        [Key(11)]
        public ThreadCustomSuggestionListItem CustomSuggestion { get; set; }
        [Key(12)]
        public ThreadEroClubMessageListItem EroClubMessage { get; set; }
        [Key(13)]
        public int UnreadCount { get; set; }
        [Key(14)]
        public int NotAnsweredCount { get; set; }
        [Key(15)]
        public int GameCount { get; set; }
        [Key(16)]
        public int ImportantCount { get; set; }
        [Key(17)]
        public int ChatsCount { get; set; }
        [Key(18)]
        public int RequestsCount { get; set; }
    }
}
