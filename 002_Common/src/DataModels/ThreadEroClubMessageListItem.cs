using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// The club's message at the head of the inbox list. Serialized as a map keyed by property
    /// name (ThreadEroClubMessageListItemFormatter): the thread message keys plus Title, Url and
    /// Photo.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class ThreadEroClubMessageListItem : ThreadListItem
    {
        /// <summary>
        /// Replaces the base Title, which is read from User; the inbox shows this item only when
        /// it is set.
        /// </summary>
        public new string Title { get; set; }

        public string Url { get; set; }

        public string Photo { get; set; }
    }
}
