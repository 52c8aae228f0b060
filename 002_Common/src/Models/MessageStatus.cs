/*
 * Message states numbered zero to two, with Delivered as the default value.
 */
namespace Common.Models
{
    public enum MessageStatus
    {
        Delivered = 0,
        Edited = 1,
        Deleted = 2
    }
}
