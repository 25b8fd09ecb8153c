using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.poll.begin notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.poll.begin")]
public class ProfileChange : PollPayload
{
    [JsonProperty("ends_at")]
    public DateTime EndsAt { get; set; }
}
