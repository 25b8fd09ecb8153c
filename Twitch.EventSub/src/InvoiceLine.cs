using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.poll.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.poll.progress")]
public class InvoiceLine : PollPayload
{
    [JsonProperty("ends_at")]
    public DateTime EndsAt { get; set; }
}
