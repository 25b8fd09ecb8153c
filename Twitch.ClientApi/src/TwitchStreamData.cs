using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>A Helix stream list as TwitchApiClient.Follows reads it.</summary>
public class TwitchStreamData
{
    [JsonProperty("data")]
    public IEnumerable<StreamData> Data { get; set; }
}
