using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// A suggestion card put at the top of the inbox list. Serialized as a map keyed by property
    /// name (ThreadCustomSuggestionListItemFormatter): the thread message keys plus these five.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class ThreadCustomSuggestionListItem : ThreadListItem
    {
        /// <summary>
        /// The link the card opens when tapped.
        /// </summary>
        public string Action { get; set; }

        public string Photo { get; set; }

        public string Name { get; set; }

        public string Badge { get; set; }

        public string BadgeCss { get; set; }
    }
}
