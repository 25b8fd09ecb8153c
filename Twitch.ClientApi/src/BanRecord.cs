/*
 * Holds one ban entry, read from or written to JSON fields "id", "banned" and "expires".
 */
using System;
using Newtonsoft.Json;

public class BanRecord {
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("banned")]
    public bool Banned { get; set; }
    [JsonProperty("expires")]
    public DateTime Expires { get; set; }
}
