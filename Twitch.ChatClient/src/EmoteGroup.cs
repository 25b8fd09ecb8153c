using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>Object representation of an emote response</summary>
public class EmoteGroup
{
    /// <summary>
    /// Fields stay null when the matching JSON key is absent.
    /// </summary>
    private string _id;
    /// <summary>
    /// Either list may be null, so callers check before iterating.
    /// </summary>
    private List<Emote> _channelEmotes;
    /// <summary>
    /// Kept apart from channel emotes; nothing here merges the two lists.
    /// </summary>
    private List<Emote> _sharedEmotes;

    /// <summary>
    /// Id, mapped as `id` from JSON (Model)
    /// </summary>
    [JsonProperty("id")]
    public string Id
    {
        get => _id;
        set => _id = value;
    }

    /// <summary>
    /// Channel emotes, mapped as `channelEmotes` from JSON (Model)
    /// </summary>
    [JsonProperty("channelEmotes")]
    public List<Emote> ChannelEmotes
    {
        get => _channelEmotes;
        set => _channelEmotes = value;
    }

    /// <summary>
    /// Shared emotes, mapped as `sharedEmotes` from JSON (Model)
    /// </summary>
    [JsonProperty("sharedEmotes")]
    public List<Emote> SharedEmotes
    {
        get => _sharedEmotes;
        set => _sharedEmotes = value;
    }
}
