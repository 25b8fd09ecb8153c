/*
 * JSON model describing a media entry by its name, image URL and type string.
 */
using Newtonsoft.Json;

using System;

/// <summary>
/// Serializable lets runtime serializers copy the private fields and Name's backing field.
/// </summary>
[Serializable]
public class MediaItem
{
    private string imageUrl;
    private string type;

    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("imageUrl")]
    public string ImageUrl { get { return imageUrl; } set { imageUrl = value; } }
    [JsonProperty("type")]
    public string Type { get { return type; } set { type = value; } }
}
