using Common.Models;
using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// One row of the user settings list, under its Group; Action is the route it opens. The
    /// property names are the MessagePack keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class UserSettingsItem
    {
        public string Title { get; set; }
        public UserSettingsGroupType Group { get; set; }
        public string Action { get; set; }
    }
}
