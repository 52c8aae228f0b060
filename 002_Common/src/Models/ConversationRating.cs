/*
 * Conversation ratings with Good as zero, so an unset value reads as Good.
 */
namespace Common.Models
{
    public enum ConversationRating
    {
        Good = 0,
        Neutral = 1,
        Bad = 2
    }
}
