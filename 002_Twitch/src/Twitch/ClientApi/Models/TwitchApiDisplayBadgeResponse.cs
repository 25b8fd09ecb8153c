using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

namespace Twitch.ClientApi.Models
{
    /// <summary>The badges display reply: one badge per badge set.</summary>
    public class TwitchApiDisplayBadgeResponse
    {
        [JsonProperty("badge_sets")]
        public Dictionary<string, JObject> BadgeSets { get; set; }

        public List<TwitchApiBadge> Convert() => BadgeSets?.Keys.Select(id => new TwitchApiBadge { Id = id }).ToList();

        public List<TwitchApiBadge> Convert(string channelId) => Convert();
    }
}
