using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.poll.end notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.poll.end")]
public class LoginAttempt : PollPayload
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("ended_at")]
    public DateTime EndedAt { get; set; }
}
