using Common.DataModels;
using Common.Models;

namespace Common.Helpers
{
    /// <summary>
    /// Message translation (AutoTranslate) is offered to members the server marks as foreigners,
    /// who may not read Lithuanian.
    /// </summary>
    public static class TranslateMessageHelper
    {
        public static bool IsAvailable()
        {
            return PropertyStorage.IsForeigner;
        }

        /// <summary>
        /// A single message can be translated when translation is available and the message is a
        /// plain text message from a member, not deleted and not empty.
        /// </summary>
        public static bool IsAvailable(ThreadListItem item)
        {
            return item != null
                   && IsAvailable()
                   && !item.IsSystemMessage
                   && item.Status != MessageStatus.Deleted
                   && item.AttachmentType == (int)MessageAttachmentType.Message
                   && !string.IsNullOrEmpty(item.Message);
        }
    }
}
