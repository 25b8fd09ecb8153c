using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.cheer notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.cheer")]
public class TextBlock
{
    [JsonProperty("is_anonymous")]
    public bool IsAnonymous { get; set; }

    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("bits")]
    public int Bits { get; set; }
}
