using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>The older API's emote-image reply as TwitchApiClient.Follows reads it.</summary>
public class BadgeDataResponse
{
    [JsonProperty("data")]
    public Dictionary<string, CacheEntry> Data { get; set; }
}
