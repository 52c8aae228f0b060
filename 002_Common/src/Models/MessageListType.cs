/*
 * Message list selections with fixed, non-contiguous codes; 4, 6, 7 and 9 are unused, and Chats
 * and Requests take 12 and 13.
 */
namespace Common.Models
{
    public enum MessageListType
    {
        All = 0,
        Read = 1,
        Unread = 2,
        Sent = 3,
        Selected = 8,
        NotAnswered = 5,
        Important = 10,
        UnreadImportant = 11,
        Game = 14,
        UnreadChats = 15,
        UnreadRequests = 16,

        Chats = 12,
        Requests = 13,
    }
}
