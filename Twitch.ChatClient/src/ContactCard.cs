/*
 * Serializable data holder for a contact's name, image URL and type, mapped to lowercase JSON keys
 * by Newtonsoft attributes; the setters store any string, null included, without checks.
 */
using System;

[Serializable]
public class ContactCard
{
    private string _ImageUrl;
    private string _Type;

    [Newtonsoft.Json.JsonProperty("name")]
    public string Name
    {
        get;
        set;
    }

    [Newtonsoft.Json.JsonProperty("imageUrl")]
    public string ImageUrl
    {
        get
        {
            return _ImageUrl;
        }
        set
        {
            _ImageUrl = value;
        }
    }

    [Newtonsoft.Json.JsonProperty("type")]
    public string Type
    {
        get
        {
            return _Type;
        }
        set
        {
            _Type = value;
        }
    }
}
