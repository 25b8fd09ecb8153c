using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.charity_campaign.donate notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.charity_campaign.donate")]
public class ShipmentStatus
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("campaign_id")]
    public string CampaignId { get; set; }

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

    [JsonProperty("charity_name")]
    public string CharityName { get; set; }

    [JsonProperty("charity_description")]
    public string CharityDescription { get; set; }

    [JsonProperty("charity_logo")]
    public string CharityLogo { get; set; }

    [JsonProperty("charity_website")]
    public string CharityWebsite { get; set; }

    [JsonProperty("amount")]
    public JObject Amount { get; set; }
}
