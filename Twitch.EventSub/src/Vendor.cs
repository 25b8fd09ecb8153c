using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.shield_mode.begin notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.shield_mode.begin")]
public class Vendor
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("moderator_user_id")]
    public string ModeratorUserId { get; set; }

    [JsonProperty("moderator_user_login")]
    public string ModeratorUserLogin { get; set; }

    [JsonProperty("moderator_user_name")]
    public string ModeratorUserName { get; set; }

    [JsonProperty("started_at")]
    public DateTimeOffset StartedAt { get; set; }
}
