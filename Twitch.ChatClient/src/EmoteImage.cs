using Newtonsoft.Json;

/// <summary>Object representation of an emote</summary>
public class EmoteImage
{
    /// <summary>
    /// Each field stays null when its JSON key is missing.
    /// </summary>
    private string _id;
    private string _code;
    /// <summary>
    /// Read as a plain string; no set of allowed values is enforced here.
    /// </summary>
    private string _imageType;

    /// <summary>
    /// Emote id, mapped as `id` from JSON (Model)
    /// </summary>
    [JsonProperty("id")]
    public string Id
    {
        get => _id;
        set => _id = value;
    }

    /// <summary>
    /// Emote code, mapped as `code` from JSON (Model)
    /// </summary>
    [JsonProperty("code")]
    public string Code
    {
        get => _code;
        set => _code = value;
    }

    /// <summary>
    /// Emote image type, mapped as `imageType` from JSON (Model)
    /// </summary>
    [JsonProperty("imageType")]
    public string ImageType
    {
        get => _imageType;
        set => _imageType = value;
    }
}
