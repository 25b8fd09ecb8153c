using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.ad_break.begin notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.ad_break.begin")]
public class Gallery
{
    [JsonProperty("duration_seconds")]
    public int DurationSeconds { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }

    [JsonProperty("is_automatic")]
    public bool IsAutomatic { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("requester_user_id")]
    public string RequesterUserId { get; set; }

    [JsonProperty("requester_user_login")]
    public string RequesterUserLogin { get; set; }

    [JsonProperty("requester_user_name")]
    public string RequesterUserName { get; set; }
}
