/*
 * Maps the JSON keys id, banned and expires onto typed properties through Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;

public class BanRecord
{
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("banned")]
    public bool Banned { get; set; }
    [JsonProperty("expires")]
    public DateTime Expires { get; set; }
}
