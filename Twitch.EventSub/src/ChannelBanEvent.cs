using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.ban notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.ban")]
public class ChannelBanEvent
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("moderator_user_id")]
    public string ModeratorUserId { get; set; }

    [JsonProperty("moderator_user_login")]
    public string ModeratorUserLogin { get; set; }

    [JsonProperty("moderator_user_name")]
    public string ModeratorUserName { get; set; }

    [JsonProperty("reason")]
    public string Reason { get; set; }

    [JsonProperty("banned_at")]
    public DateTime BannedAt { get; set; }

    [JsonProperty("ends_at")]
    public DateTime? EndsAt { get; set; }

    [JsonProperty("is_permanent")]
    public bool IsPermanent { get; set; }
}
