using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.prediction.begin notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.prediction.begin")]
public class SessionToken : PredictionPayload
{
    [JsonProperty("locks_at")]
    public DateTime LocksAt { get; set; }
}
