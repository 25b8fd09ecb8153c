using Newtonsoft.Json;

/// <summary>
/// Emote meta information
/// </summary>
public class Emote
{
    /// <summary>
    /// Holds whatever the JSON supplies; it stays null when the "id" field is absent.
    /// </summary>
    private string id;

    /// <summary>
    /// Id of the emote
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
    /// Matched against chat text by its code; null if the JSON omits "code".
    /// </summary>
    private string code;

    /// <summary>
    /// Display code of the emote
    /// </summary>
    [JsonProperty(PropertyName = "code")]
    public string Code {
        set {
            this.code = value;
        }
        get {
            return this.code;
        }
    }

    /// <summary>
    /// Stored as received, with no check against known image types.
    /// </summary>
    private string imageType;

    /// <summary>
    /// Image type of the emote
    /// </summary>
    [JsonProperty(PropertyName = "imageType")]
    public string ImageType {
        set {
            this.imageType = value;
        }
        get {
            return this.imageType;
        }
    }

    // The name, kind and character range of an emote found in a chat message (TwitchEmote,
    // ThirdPartyEmote, CheerEmote); the message models (ChatMessage3, SubscriptionMessage) cut by them.
    public string Name { get; protected set; }

    public string Type { get; protected set; }

    public int StartIndex { get; protected set; }

    public int EndIndex { get; protected set; }
}
