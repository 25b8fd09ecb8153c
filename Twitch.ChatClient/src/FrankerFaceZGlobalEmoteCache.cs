using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// FFZ's global emote reply: the ids of the default sets and the sets by id.
/// </summary>
public class FrankerFaceZGlobalEmoteCache
{
    [JsonProperty("default_sets")]
    public List<int> DefaultSets { get; set; }

    [JsonProperty("sets")]
    public Dictionary<string, FrankerFaceZEmoteSet> Sets { get; set; }
}
