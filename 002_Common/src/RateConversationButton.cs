/*
 * MessagePack-serializable thread and message pair, visible only when both ids are positive.
 */
using MessagePack;

namespace Common
{
    [MessagePackObject(true)]
    public class RateConversationButton
    {
        public int ThreadId { get; set; }

        public int MessageId { get; set; }

        public bool IsVisible => ThreadId > 0 && MessageId > 0;
    }
}
