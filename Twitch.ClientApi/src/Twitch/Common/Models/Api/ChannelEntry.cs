using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix subscription record: the subscriber and the tier.</summary>
    public class ChannelEntry
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("user_login")]
        public string Login { get; set; }

        [JsonProperty("user_name")]
        public string Display { get; set; }

        [JsonProperty("tier")]
        public string Tier { get; set; }
    }
}
