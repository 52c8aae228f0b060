using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// Placeholder row for an ad banner in the inbox list; it adds nothing to the thread message
    /// and is told apart only by its type.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class ThreadAdBannerListItem : ThreadListItem
    {
    }
}
