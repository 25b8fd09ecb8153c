using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>An emote from the GraphQL emote sets query.</summary>
    public class TwitchApiEmote
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
