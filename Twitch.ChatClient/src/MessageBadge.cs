/*
 * JSON model holding an id, a code and an image type. Newtonsoft.Json binds each one to the key
 * named in its JsonProperty attribute.
 */
using Newtonsoft.Json;

public class MessageBadge
{
    private string _id;

    private string _imageType;

    private string _code;

    [JsonProperty("id")]
    public string Id
    {
        get => _id;

        set => _id = value;
    }

    [JsonProperty("code")]
    public string Code
    {
        get => _code;

        set => _code = value;
    }

    [JsonProperty("imageType")]
    public string ImageType
    {
        get => _imageType;

        set => _imageType = value;
    }
}
