using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>A Helix video record (videos), read by TwitchApiClient.StreamsAndVideos's LoadPagesAsync.</summary>
public class Record
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("stream_id")]
    public string StreamId { get; set; }

    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty("published_at")]
    public DateTime? PublishedAt { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }

    [JsonProperty("thumbnail_url")]
    public string ThumbnailUrl { get; set; }

    [JsonProperty("viewable")]
    public string Viewable { get; set; }

    [JsonProperty("view_count")]
    public int ViewCount { get; set; }

    [JsonProperty("language")]
    public string Language { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    /// <summary>As Helix writes it, such as "3h2m1s".</summary>
    [JsonProperty("duration")]
    public string Duration { get; set; }

    /// <summary>Each muted part's duration and offset in seconds; null when nothing is muted.</summary>
    [JsonProperty("muted_segments")]
    public List<Dictionary<string, int>> MutedSegments { get; set; }
}
