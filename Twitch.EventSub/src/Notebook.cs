using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.shoutout.create notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.shoutout.create")]
public class Notebook
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("moderator_user_id")]
    public string ModeratorUserId { get; set; }

    [JsonProperty("moderator_user_name")]
    public string ModeratorUserName { get; set; }

    [JsonProperty("moderator_user_login")]
    public string ModeratorUserLogin { get; set; }

    [JsonProperty("to_broadcaster_user_id")]
    public string ToBroadcasterUserId { get; set; }

    [JsonProperty("to_broadcaster_user_name")]
    public string ToBroadcasterUserName { get; set; }

    [JsonProperty("to_broadcaster_user_login")]
    public string ToBroadcasterUserLogin { get; set; }

    [JsonProperty("viewer_count")]
    public int ViewerCount { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }

    [JsonProperty("cooldown_ends_at")]
    public DateTime CooldownEndsAt { get; set; }

    [JsonProperty("target_cooldown_ends_at")]
    public DateTime TargetCooldownEndsAt { get; set; }
}
