/*
 * Location read from JSON, mapping the lower-case fields id, country, region and city to these
 * properties.
 */
using Newtonsoft.Json;

namespace Common.DataModels
{
    public class LocationChooseItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }
    }
}
