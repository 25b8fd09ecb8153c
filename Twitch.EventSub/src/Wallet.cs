using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.subscription.message notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.subscription.message")]
public class Wallet
{
    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("tier")]
    public string Tier { get; set; }

    [JsonProperty("message")]
    public JObject Message { get; set; }

    [JsonProperty("cumulative_months")]
    public int CumulativeMonths { get; set; }

    [JsonProperty("streak_months")]
    public int? StreakMonths { get; set; }

    [JsonProperty("duration_months")]
    public int DurationMonths { get; set; }
}
