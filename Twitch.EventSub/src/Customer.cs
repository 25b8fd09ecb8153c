using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.goal.end notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.goal.end")]
public class Customer
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("is_achieved")]
    public bool IsAchieved { get; set; }

    [JsonProperty("current_amount")]
    public int CurrentAmount { get; set; }

    [JsonProperty("target_amount")]
    public int TargetAmount { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }

    [JsonProperty("ended_at")]
    public DateTime EndedAt { get; set; }
}
