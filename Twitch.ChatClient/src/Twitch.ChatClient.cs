/*
 * Defines a chat client contract and its data shapes: a connection-state enum, the IRCClient
 * interface, and emote records whose properties map to JSON fields through Newtonsoft.Json
 * attributes. An EmoteSet groups channel and shared Emote lists under one id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using WebSocketSharp;

public enum ConnectionState { Connecting, Connected, Disconnected }

public interface IRCClient
{
    void JoinChannel(string channel, string name);
    /// <summary>
    /// Try-pattern: the return value says whether text maps to an asset, and the asset itself comes
    /// back through the out parameter.
    /// </summary>
    bool TryParseEmotes(string text, out MediaAsset asset);
    Task QuitAsync();
}

public class Emote
{
    private string _id;
    private string _code;
    private string _imageType;

    [JsonProperty("id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    [JsonProperty("code")]
    public string Code
    {
        get { return _code; }
        set { _code = value; }
    }

    [JsonProperty("imageType")]
    public string ImageType
    {
        get { return _imageType; }
        set { _imageType = value; }
    }
}

/// <summary>
/// Either list stays null when its JSON field is absent, because nothing initializes the backing
/// fields.
/// </summary>
public class EmoteSet
{
    private string _id;
    private List<Emote> _channelEmotes;
    private List<Emote> _sharedEmotes;

    [JsonProperty("id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    [JsonProperty("channelEmotes")]
    public List<Emote> ChannelEmotes
    {
        get { return _channelEmotes; }
        set { _channelEmotes = value; }
    }

    [JsonProperty("sharedEmotes")]
    public List<Emote> SharedEmotes
    {
        get { return _sharedEmotes; }
        set { _sharedEmotes = value; }
    }
}
