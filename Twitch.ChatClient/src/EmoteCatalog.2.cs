/// <summary>
/// Json.NET shape for an emote set: an id plus two lists of Emote2, bound from the "channelEmotes"
/// and "sharedEmotes" keys. Lists are stored as given, so a key absent from the JSON leaves its
/// list null.
/// </summary>
public class EmoteCatalog
{
    private string id;
    /// <summary>
    /// Channel and shared emotes stay in separate lists; nothing here merges them or removes
    /// duplicates.
    /// </summary>
    private System.Collections.Generic.List<Emote2> channelEmotes;
    private System.Collections.Generic.List<Emote2> sharedEmotes;

    [Newtonsoft.Json.JsonPropertyAttribute("id")]
    public string Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("channelEmotes")]
    public System.Collections.Generic.List<Emote2> ChannelEmotes
    {
        get
        {
            return channelEmotes;
        }
        set
        {
            channelEmotes = value;
        }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("sharedEmotes")]
    public System.Collections.Generic.List<Emote2> SharedEmotes
    {
        get
        {
            return sharedEmotes;
        }
        set
        {
            sharedEmotes = value;
        }
    }
}
