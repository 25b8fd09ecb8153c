using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix stream marker.</summary>
    public class StreamMarker
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
