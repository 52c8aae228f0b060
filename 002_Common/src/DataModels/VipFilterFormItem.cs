using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// The VIP filter of who may write to the member. The property names are the MessagePack
    /// keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class VipFilterFormItem
    {
        public int? Sex { get; set; }
        public ListPropertyItem AgeFrom { get; set; }
        public ListPropertyItem AgeTo { get; set; }
        public bool PhotoWithFace { get; set; }
        public bool NoShortTermRelationship { get; set; }
        public bool NoMarriage { get; set; }
    }
}
