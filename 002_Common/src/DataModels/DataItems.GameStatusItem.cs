/*
 * Game status with an integer type and text, read from the JSON fields "type" and "text".
 */
using Newtonsoft.Json;

namespace Common.DataModels
{
    public class GameStatusItem
    {
        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
