using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.prediction.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.prediction.progress")]
public class TagGroup : PredictionPayload
{
    [JsonProperty("locks_at")]
    public DateTime LocksAt { get; set; }
}
