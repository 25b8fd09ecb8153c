using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>One version of a chat badge with its images.</summary>
    public class TwitchApiBadgeVersion
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("image_url_4x")]
        public string ImageLarge { get; set; }
    }
}
