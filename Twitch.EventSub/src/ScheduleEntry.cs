using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.hype_train.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.hype_train.progress")]
public class ScheduleEntry
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("level")]
    public int Level { get; set; }

    [JsonProperty("total")]
    public int Total { get; set; }

    [JsonProperty("progress")]
    public int Progress { get; set; }

    [JsonProperty("goal")]
    public int Goal { get; set; }

    [JsonProperty("top_contributions")]
    public JArray TopContributions { get; set; }

    [JsonProperty("last_contribution")]
    public JObject LastContribution { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }

    [JsonProperty("expires_at")]
    public DateTime ExpiresAt { get; set; }

    [JsonProperty("is_golden_kappa_train")]
    public bool IsGoldenKappaTrain { get; set; }
}
