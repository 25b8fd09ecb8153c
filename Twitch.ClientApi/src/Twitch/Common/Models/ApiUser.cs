using Newtonsoft.Json;

namespace Twitch.Common.Models
{
    /// <summary>A Helix user entry of a channel list (channels/vips).</summary>
    public class ApiUser
    {
        [JsonProperty("user_id")]
        public string Id { get; set; }

        [JsonProperty("user_login")]
        public string Login { get; set; }

        [JsonProperty("user_name")]
        public string Display { get; set; }
    }
}
