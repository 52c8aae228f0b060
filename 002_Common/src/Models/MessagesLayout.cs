/*
 * Two message screen layouts, Messages as zero and Members as one.
 */
namespace Common.Models
{
    public enum MessagesLayout
    {
        Messages = 0,
        Members = 1
    }
}
