using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.prediction.lock notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.prediction.lock")]
public class NotificationMessage : PredictionPayload
{
    [JsonProperty("locked_at")]
    public DateTime LockedAt { get; set; }
}
