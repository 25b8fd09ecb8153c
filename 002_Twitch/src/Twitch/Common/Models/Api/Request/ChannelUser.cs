using Newtonsoft.Json;

namespace Twitch.Common.Models.Api.Request
{
    /// <summary>A Helix user record read for its login.</summary>
    public class ChannelUser
    {
        [JsonProperty("login")]
        public string Name { get; set; }
    }
}
