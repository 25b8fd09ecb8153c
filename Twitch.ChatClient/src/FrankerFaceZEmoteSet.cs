using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One FFZ emote set: its emoticons.
/// </summary>
public class FrankerFaceZEmoteSet
{
    [JsonProperty("emoticons")]
    public List<EmoteData> Emotes { get; set; }
}
