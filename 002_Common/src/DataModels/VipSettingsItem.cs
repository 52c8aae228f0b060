using Common.Models;
using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// One VIP setting: a labelled switch of the given Type. Action is the route that changes it.
    /// The property names are the MessagePack keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class VipSettingsItem
    {
        public string Text { get; set; }
        public VipSettingsType Type { get; set; }
        public VipSettingsGroupType Group { get; set; }
        public string Action { get; set; }
        public bool Enabled { get; set; }
    }
}
