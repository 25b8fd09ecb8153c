using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// FFZ's room reply: the room and the sets by id.
/// </summary>
public class RoomSetsResponse
{
    [JsonProperty("room")]
    public FrankerFaceZRoom Room { get; set; }

    [JsonProperty("sets")]
    public Dictionary<string, FrankerFaceZEmoteSet> Sets { get; set; }
}
