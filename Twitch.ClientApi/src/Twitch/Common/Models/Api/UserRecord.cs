using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix chatter record (chat/chatters).</summary>
    public class UserRecord
    {
        [JsonProperty("user_id")]
        public string Id { get; set; }

        [JsonProperty("user_login")]
        public string Login { get; set; }

        [JsonProperty("user_name")]
        public string Display { get; set; }

        /// <summary>The display name under the name TwitchApiClient.ChattersAndCheermotes reads it by.</summary>
        [JsonIgnore]
        public string Name => Display;
    }
}
