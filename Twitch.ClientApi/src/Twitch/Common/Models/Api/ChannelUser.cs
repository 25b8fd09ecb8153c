using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix user entry of a channel list (moderation/moderators).</summary>
    public class ChannelUser
    {
        [JsonProperty("user_id")]
        public string Id { get; set; }

        [JsonProperty("user_login")]
        public string Name { get; set; }

        [JsonProperty("user_name")]
        public string Display { get; set; }
    }
}
