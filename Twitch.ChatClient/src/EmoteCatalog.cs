using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Emotes of a channel
/// </summary>
public class EmoteCatalog
{
    private string id;

    /// <summary>
    /// Id of the channel
    /// </summary>
    [JsonProperty(PropertyName = "id")]
    public string Id {
        set {
            this.id = value;
        }
        get {
            return this.id;
        }
    }

    /// <summary>
    /// Stays null, not empty, when the JSON has no "channelEmotes" field, so readers must check for
    /// null.
    /// </summary>
    private List<Emote> channelEmotes;

    /// <summary>
    /// List of emotes the channel has
    /// </summary>
    [JsonProperty(PropertyName = "channelEmotes")]
    public List<Emote> ChannelEmotes {
        set {
            this.channelEmotes = value;
        }
        get {
            return this.channelEmotes;
        }
    }

    /// <summary>
    /// Stays null when "sharedEmotes" is missing, and it is filled independently of the channel
    /// list.
    /// </summary>
    private List<Emote> sharedEmotes;

    /// <summary>
    /// List of shared emotes
    /// </summary>
    [JsonProperty(PropertyName = "sharedEmotes")]
    public List<Emote> SharedEmotes {
        set {
            this.sharedEmotes = value;
        }
        get {
            return this.sharedEmotes;
        }
    }
}
