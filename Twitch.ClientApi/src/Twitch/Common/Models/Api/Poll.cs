using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix poll record.</summary>
    public class Poll
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
