using System.Collections.Generic;
using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// The member's search subscriptions and the form for a new one. The property names are the
    /// MessagePack keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class SubscriptionItem
    {
        public List<SubscriptionListItem> List { get; set; }
        public SubscriptionFormItem Form { get; set; }
    }
}
