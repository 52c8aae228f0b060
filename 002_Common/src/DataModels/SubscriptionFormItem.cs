using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// Choices of the new-subscription form. The property names are the MessagePack keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class SubscriptionFormItem
    {
        public int? Sex { get; set; }
        public ListPropertyItem AgeFrom { get; set; }
        public ListPropertyItem AgeTo { get; set; }
        public ListPropertyItem Cities { get; set; }
        public ListPropertyItem Period { get; set; }
        public ListPropertyItem Photo { get; set; }
    }
}
