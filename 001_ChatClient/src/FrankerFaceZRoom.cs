using Newtonsoft.Json;

/// <summary>
/// An FFZ room: its name and the id of its emote set.
/// </summary>
public class FrankerFaceZRoom
{
    [JsonProperty("id")]
    public string Name { get; set; }

    [JsonProperty("set")]
    public int Set { get; set; }
}
