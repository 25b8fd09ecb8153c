using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.chat.message_delete notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.message_delete")]
public class Photo
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("target_user_id")]
    public string TargetUserId { get; set; }

    [JsonProperty("target_user_login")]
    public string TargetUserLogin { get; set; }

    [JsonProperty("target_user_name")]
    public string TargetUserName { get; set; }

    [JsonProperty("message_id")]
    public string MessageId { get; set; }
}
