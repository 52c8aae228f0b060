/*
 * Pairs a thread list page with its list type, serialized by MessagePack under keys 0 and 1.
 */
using MessagePack;

namespace Common.DataModels
{
    [MessagePackObject(false)]
    public class MainPageModel
    {
        [Key(0)]
        public ThreadListPaginator MessageList { get; set; }

        [Key(1)]
        public Models.MessageListType MessageListType { get; set; }
    }
}
