using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.channel_points_custom_reward_redemption.add notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.channel_points_custom_reward_redemption.add")]
public class PaymentRecord
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("user_login")]
    public string UserLogin { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("user_input")]
    public string UserInput { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("reward")]
    public JObject Reward { get; set; }

    [JsonProperty("redeemed_at")]
    public DateTime RedeemedAt { get; set; }
}
