using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.charity_campaign.progress notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.charity_campaign.progress")]
public class Comment
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("charity_name")]
    public string CharityName { get; set; }

    [JsonProperty("charity_description")]
    public string CharityDescription { get; set; }

    [JsonProperty("charity_logo")]
    public string CharityLogo { get; set; }

    [JsonProperty("charity_website")]
    public string CharityWebsite { get; set; }

    [JsonProperty("current_amount")]
    public JObject CurrentAmount { get; set; }

    [JsonProperty("target_amount")]
    public JObject TargetAmount { get; set; }
}
