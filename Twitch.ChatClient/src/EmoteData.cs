using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One FFZ emoticon: its name and its image addresses by size.
/// </summary>
public class EmoteData
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("urls")]
    public Dictionary<string, string> Urls { get; set; }
}
