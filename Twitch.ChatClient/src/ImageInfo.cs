/*
 * Holds image metadata that Json.NET reads from or writes to JSON keys id, name, mime, width,
 * height and urls, with each property a plain field wrapper that does no checking.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ImageInfo
{
    private string _id;
    [JsonProperty("id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    private string _name;
    [JsonProperty ("name")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    private string _mime;
    [JsonProperty("mime")]
    public string Mime
    {
        get { return _mime; }
        set { _mime = value; }
    }

    /// <summary>
    /// A missing or null width key leaves this list null, so check before indexing.
    /// </summary>
    private List<int> _width;
    [JsonProperty("width")]
    public List<int> Width
    {
        get { return _width; }
        set { _width = value; }
    }

    private List<int> _height;
    [JsonProperty("height")]
    public List<int> Height
    {
        get { return _height; }
        set { _height = value; }
    }

    /// <summary>
    /// The urls value must be an array of string arrays.
    /// </summary>
    private List<List<string>> _urls;
    [JsonProperty("urls")]
    public List<List<string>> Urls
    {
        get { return _urls; }
        set { _urls = value; }
    }
}
