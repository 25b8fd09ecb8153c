using Newtonsoft.Json;

namespace Twitch.Common.Models
{
    /// <summary>A Helix user record.</summary>
    public class TwitchUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
    }
}
