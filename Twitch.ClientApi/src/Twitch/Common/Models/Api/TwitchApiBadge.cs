using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A chat badge from the GraphQL badges query.</summary>
    public class TwitchApiBadge
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("versions")]
        public List<TwitchApiBadgeVersion> Versions { get; set; } = new List<TwitchApiBadgeVersion>();
    }
}
