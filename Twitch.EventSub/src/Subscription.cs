using System;
using Newtonsoft.Json;

/// <summary>
/// The event body of a channel.subscription.gift notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.subscription.gift")]
public class Subscription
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

    [JsonProperty("total")]
    public int Total { get; set; }

    [JsonProperty("tier")]
    public string Tier { get; set; }

    [JsonProperty("cumulative_total")]
    public int? CumulativeTotal { get; set; }

    [JsonProperty("is_anonymous")]
    public bool IsAnonymous { get; set; }
}
