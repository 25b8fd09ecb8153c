using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The prediction fields shared by the channel.prediction.* event bodies (PredictionBase copies them).
/// </summary>
public class PredictionPayload
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("outcomes")]
    public List<PredictionOutcome> Outcomes { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }
}
