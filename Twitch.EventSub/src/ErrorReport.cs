using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.raid notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.raid")]
public class ErrorReport
{
    [JsonProperty("from_broadcaster_user_id")]
    public string FromBroadcasterUserId { get; set; }

    [JsonProperty("from_broadcaster_user_login")]
    public string FromBroadcasterUserLogin { get; set; }

    [JsonProperty("from_broadcaster_user_name")]
    public string FromBroadcasterUserName { get; set; }

    [JsonProperty("to_broadcaster_user_id")]
    public string ToBroadcasterUserId { get; set; }

    [JsonProperty("to_broadcaster_user_login")]
    public string ToBroadcasterUserLogin { get; set; }

    [JsonProperty("to_broadcaster_user_name")]
    public string ToBroadcasterUserName { get; set; }

    [JsonProperty("viewers")]
    public int Viewers { get; set; }
}
