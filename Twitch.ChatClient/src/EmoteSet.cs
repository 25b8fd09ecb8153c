/*
 * JSON model of an emote set with an id and two MessageBadge lists, which Newtonsoft.Json maps to
 * the names in the JsonProperty attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class EmoteSet
{
    private string _id;
    /// <summary>
    /// Both lists stay null until deserialization or a setter fills them.
    /// </summary>
    private List<MessageBadge> _channelEmotes;
    private List<MessageBadge> _sharedEmotes;

    [JsonProperty("id")]
    public string Id
    {
        get => _id;

        set => _id = value;
    }

    [JsonProperty("channelEmotes")]
    public List<MessageBadge> ChannelEmotes
    {
        get => _channelEmotes;

        set => _channelEmotes = value;
    }

    [JsonProperty("sharedEmotes")]
    public List<MessageBadge> SharedEmotes
    {
        get => _sharedEmotes;

        set => _sharedEmotes = value;
    }
}
