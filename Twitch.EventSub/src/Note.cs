using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a stream.online notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "stream.online")]
public class Note
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }
}
