using Newtonsoft.Json;

/// <summary>
/// An FFZ room: the name FrankerFaceZEmoteClient checks against the second value given to
/// ProcessMessage (the channel id, in the (name, id) order the client's join path passes), and
/// the id of the room's emote set.
/// </summary>
public class FrankerFaceZRoom
{
    [JsonProperty("twitch_id")]
    public string Name { get; set; }

    [JsonProperty("set")]
    public int Set { get; set; }
}
