using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.shoutout.receive notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.shoutout.receive")]
public class Playlist
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("from_broadcaster_user_id")]
    public string FromBroadcasterUserId { get; set; }

    [JsonProperty("from_broadcaster_user_login")]
    public string FromBroadcasterUserLogin { get; set; }

    [JsonProperty("from_broadcaster_user_name")]
    public string FromBroadcasterUserName { get; set; }

    [JsonProperty("viewer_count")]
    public int ViewerCount { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }
}
