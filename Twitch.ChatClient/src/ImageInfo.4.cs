/*
 * Holds one image record that Newtonsoft.Json fills from the JSON keys id, name, mime, width,
 * height and urls; each property only reads or writes its backing field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ImageInfo
{
    [JsonProperty("id")]
    public string Id {
        get => _id;
        set => _id = value;
    }
    private string _id;

    [JsonProperty("name")]
    public string Name {
        get => _name;
        set => _name = value;
    }
    private string _name;

    [JsonProperty("mime")]
    public string MimeType {
        get => _mimeType;
        set => _mimeType = value;
    }
    private string _mimeType;

    /// <summary>
    /// The lists start out null and stay null when their key is missing from the JSON.
    /// </summary>
    [JsonProperty("width")]
    public List<int> Widths {
        get => _widths;
        set => _widths = value;
    }
    private List<int> _widths;

    [JsonProperty("height")]
    public List<int> Heights {
        get => _heights;
        set => _heights = value;
    }
    private List<int> _heights;

    /// <summary>
    /// Nothing here checks that its length matches Widths or Heights.
    /// </summary>
    [JsonProperty("urls")]
    public List<List<string>> Urls {
        get => _urls;
        set => _urls = value;
    }
    private List<List<string>> _urls;
}
