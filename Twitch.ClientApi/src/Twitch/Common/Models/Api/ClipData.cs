using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix clip record.</summary>
    public class ClipData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("broadcaster_id")]
        public string BroadcasterId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
