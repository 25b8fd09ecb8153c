using Newtonsoft.Json;

namespace Twitch.Common.Models
{
    /// <summary>A Helix game (category) record.</summary>
    public class GameInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
