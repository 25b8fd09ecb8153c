using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.prediction.end notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.prediction.end")]
public class ProductReview : PredictionPayload
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("ended_at")]
    public DateTime EndedAt { get; set; }

    [JsonProperty("winning_outcome_id")]
    public string WinningOutcomeId { get; set; }
}
