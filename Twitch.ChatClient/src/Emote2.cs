/// <summary>
/// Holds one emote as Json.NET reads it: the "id", "code" and "imageType" keys bind to three string
/// properties that only store and return their fields, with no checks or conversion.
/// </summary>
public class Emote2
{
    private string id;
    private string code;
    private string imageType;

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

    [Newtonsoft.Json.JsonPropertyAttribute("code")]
    public string Code
    {
        get
        {
            return code;
        }
        set
        {
            code = value;
        }
    }

    [Newtonsoft.Json.JsonPropertyAttribute("imageType")]
    public string ImageType
    {
        get
        {
            return imageType;
        }
        set
        {
            imageType = value;
        }
    }
}
