/*
 * Carries one image record deserialized by Newtonsoft.Json, where each JSON key named in a
 * JsonProperty attribute fills a property that simply stores its value in a private field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ImageInfo
{
    private string _id;
    private string _name;
    private string _mimeType;
    private List<int> _widths;
    private List<int> _heights;
    private List<List<string>> _urls;

    [JsonProperty("id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }
    [JsonProperty("name")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
    /// <summary>
    /// The JSON key is "mime", not the property name.
    /// </summary>
    [JsonProperty("mime")]
    public string MimeType
    {
        get { return _mimeType; }
        set { _mimeType = value; }
    }
    [JsonProperty("width")]
    public List<int> Widths
    {
        get { return _widths; }
        set { _widths = value; }
    }
    [JsonProperty("height")]
    public List<int> Heights
    {
        get { return _heights; }
        set { _heights = value; }
    }
    /// <summary>
    /// Each inner list takes the strings of one element of the JSON "urls" array.
    /// </summary>
    [JsonProperty("urls")]
    public List<List<string>> Urls
    {
        get { return _urls; }
        set { _urls = value; }
    }
}
