/*
 * Serializable image description with a name, URL and kind; Kind maps to the JSON key "type"
 * rather than "kind".
 */
using System;
using Newtonsoft.Json;

// ReSharper disable CheckNamespace

[Serializable]
public class ImageInfo
{
    [JsonProperty("name")]
    public string Name { get; set; }

    private string _imageUrl;
    [JsonProperty("imageUrl")]
    public string ImageUrl { get => _imageUrl; set => _imageUrl = value; }

    private string _kind;
    [JsonProperty("type")]
    public string Kind { get => _kind; set => _kind = value; }
}
