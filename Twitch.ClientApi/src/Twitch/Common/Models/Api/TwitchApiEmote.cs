using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>An emote from the GraphQL emote sets query or Helix chat/emotes.</summary>
    public class TwitchApiEmote
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
