using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>One EventSub subscription as Helix lists it.</summary>
    public class EventSubSubscription
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("transport")]
        public EventSubTransport Transport { get; set; }
    }
}
