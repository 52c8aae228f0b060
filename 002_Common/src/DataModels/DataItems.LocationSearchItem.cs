/*
 * Location search result read from JSON, with a string id, a name and two display forms under the
 * fields id, name, display and display64.
 */
using Newtonsoft.Json;

namespace Common.DataModels
{
    public class LocationSearchItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("display")]
        public string Display { get; set; }

        [JsonProperty("display64")]
        public string Display64 { get; set; }
    }
}
