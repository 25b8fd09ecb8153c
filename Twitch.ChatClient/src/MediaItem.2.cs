/*
 * Holds one media entry's id, name, MIME type, size lists and URL lists as plain get/set
 * properties that Json.NET maps to the JSON keys named in each attribute, with no validation or
 * logic linking them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class MediaItem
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
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    [JsonProperty("name")]
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    /// <summary>
    /// The JSON key is "mime", so this attribute string, not the property name, decides what gets
    /// matched.
    /// </summary>
    [JsonProperty("mime")]
    public string MimeType
    {
        get
        {
            return _mimeType;
        }
        set
        {
            _mimeType = value;
        }
    }

    /// <summary>
    /// A missing key leaves this list null, so check before iterating.
    /// </summary>
    [JsonProperty("width")]
    public List<int> Widths
    {
        get
        {
            return _widths;
        }
        set
        {
            _widths = value;
        }
    }

    [JsonProperty("height")]
    public List<int> Heights
    {
        get
        {
            return _heights;
        }
        set
        {
            _heights = value;
        }
    }

    /// <summary>
    /// Nested JSON arrays keep their order here.
    /// </summary>
    [JsonProperty("urls")]
    public List<List<string>> Urls
    {
        get
        {
            return _urls;
        }
        set
        {
            _urls = value;
        }
    }
}
