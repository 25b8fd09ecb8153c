/*
 * Newtonsoft.Json data shapes for emote sets. Each EmoteSet2 has an id plus channel and shared
 * lists of Emote2 entries, and each property reads the JSON key named in its JsonProperty
 * attribute.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class Emote2
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("imageType")]
    public string ImageType { get; set; }
}

public class EmoteSet2
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("channelEmotes")]
    public List<Emote2> ChannelEmotes { get; set; }

    [JsonProperty("sharedEmotes")]
    public List<Emote2> SharedEmotes { get; set; }
}
