/*
 * Serializable record of an image's name, URL and type string, each bound to a JSON key by
 * Json.NET attributes.
 */
using System;

[Serializable]
public class ImageItem
{
    private string _imageUrl;
    private string _itemType;

    [Newtonsoft.Json.JsonProperty("name")]
    public string Name { get; set; }
    [Newtonsoft.Json.JsonProperty("imageUrl")]
    public string ImageUrl { get => _imageUrl; set => _imageUrl = value; }
    /// <summary>
    /// The JSON key is "type", not the property name ItemType.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("type")]
    public string ItemType { get => _itemType; set => _itemType = value; }
}
