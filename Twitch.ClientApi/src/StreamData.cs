using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>A Helix stream record (streams) or channel search hit (search/channels): the fields of each.</summary>
public class StreamData
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("broadcaster_login")]
    public string BroadcasterLogin { get; set; }

    [JsonProperty("display_name")]
    public string DisplayName { get; set; }

    [JsonProperty("game_id")]
    public string GameId { get; set; }

    [JsonProperty("game_name")]
    public string GameName { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("viewer_count")]
    public int ViewerCount { get; set; }

    /// <summary>Null for a search hit that is not live, whose started_at is empty.</summary>
    [JsonProperty("started_at")]
    public DateTime? StartedAt { get; set; }

    [JsonProperty("language")]
    public string Language { get; set; }

    [JsonProperty("broadcaster_language")]
    public string BroadcasterLanguage { get; set; }

    [JsonProperty("thumbnail_url")]
    public string ThumbnailUrl { get; set; }

    [JsonProperty("tags")]
    public List<string> Tags { get; set; }

    [JsonProperty("is_mature")]
    public bool IsMature { get; set; }

    [JsonProperty("is_live")]
    public bool IsLive { get; set; }
}
