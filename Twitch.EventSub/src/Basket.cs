using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.chat.message notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.message")]
public class Basket
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("chatter_user_id")]
    public string ChatterUserId { get; set; }

    [JsonProperty("chatter_user_login")]
    public string ChatterUserLogin { get; set; }

    [JsonProperty("chatter_user_name")]
    public string ChatterUserName { get; set; }

    [JsonProperty("message_id")]
    public string MessageId { get; set; }

    [JsonProperty("message")]
    public JObject Message { get; set; }

    [JsonProperty("message_type")]
    public string MessageType { get; set; }

    [JsonProperty("badges")]
    public JArray Badges { get; set; }

    [JsonProperty("cheer")]
    public JObject Cheer { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("reply")]
    public JObject Reply { get; set; }

    [JsonProperty("channel_points_custom_reward_id")]
    public string ChannelPointsCustomRewardId { get; set; }

    [JsonProperty("source_broadcaster_user_id")]
    public string SourceBroadcasterUserId { get; set; }

    [JsonProperty("source_broadcaster_user_login")]
    public string SourceBroadcasterUserLogin { get; set; }

    [JsonProperty("source_broadcaster_user_name")]
    public string SourceBroadcasterUserName { get; set; }

    [JsonProperty("source_message_id")]
    public string SourceMessageId { get; set; }

    [JsonProperty("source_badges")]
    public JArray SourceBadges { get; set; }

    [JsonProperty("channel_points_animation_id")]
    public string ChannelPointsAnimationId { get; set; }
}
