using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

namespace Twitch.ClientApi.Models
{
    /// <summary>The badges display reply: one badge per badge set, its versions keyed by version id.</summary>
    public class TwitchApiDisplayBadgeResponse
    {
        [JsonProperty("badge_sets")]
        public Dictionary<string, JObject> BadgeSets { get; set; }

        public List<TwitchApiBadge> Convert() => BadgeSets?.Select(set => new TwitchApiBadge
        {
            Id = set.Key,
            Versions = (set.Value["versions"] as JObject)?.Properties().Select(v => new TwitchApiBadgeVersion { Id = v.Name, ImageLarge = (string)v.Value["image_url_4x"] }).ToList() ?? new List<TwitchApiBadgeVersion>()
        }).ToList();

        public List<TwitchApiBadge> Convert(string channelId) => Convert();
    }
}
