using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The event body of a channel.chat.notification notification (TwitchEventSubClient.ProcessMessage switches on it;
/// the type registry finds it by its Tag).
/// </summary>
[Tag(Label = "channel.chat.notification")]
public class Ticket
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

    [JsonProperty("chatter_is_anonymous")]
    public bool ChatterIsAnonymous { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("badges")]
    public JArray Badges { get; set; }

    [JsonProperty("system_message")]
    public string SystemMessage { get; set; }

    [JsonProperty("message_id")]
    public string MessageId { get; set; }

    [JsonProperty("message")]
    public JObject Message { get; set; }

    [JsonProperty("notice_type")]
    public string NoticeType { get; set; }

    [JsonProperty("sub")]
    public JObject Sub { get; set; }

    [JsonProperty("resub")]
    public JObject Resub { get; set; }

    [JsonProperty("sub_gift")]
    public JObject SubGift { get; set; }

    [JsonProperty("community_sub_gift")]
    public JObject CommunitySubGift { get; set; }

    [JsonProperty("gift_paid_upgrade")]
    public JObject GiftPaidUpgrade { get; set; }

    [JsonProperty("prime_paid_upgrade")]
    public JObject PrimePaidUpgrade { get; set; }

    [JsonProperty("raid")]
    public JObject Raid { get; set; }

    [JsonProperty("unraid")]
    public JObject Unraid { get; set; }

    [JsonProperty("pay_it_forward")]
    public JObject PayItForward { get; set; }

    [JsonProperty("announcement")]
    public JObject Announcement { get; set; }

    [JsonProperty("charity_donation")]
    public JObject CharityDonation { get; set; }

    [JsonProperty("bits_badge_tier")]
    public JObject BitsBadgeTier { get; set; }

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

    [JsonProperty("shared_chat_sub")]
    public JObject SharedChatSub { get; set; }

    [JsonProperty("shared_chat_resub")]
    public JObject SharedChatResub { get; set; }

    [JsonProperty("shared_chat_sub_gift")]
    public JObject SharedChatSubGift { get; set; }

    [JsonProperty("shared_chat_community_sub_gift")]
    public JObject SharedChatCommunitySubGift { get; set; }

    [JsonProperty("shared_chat_gift_paid_upgrade")]
    public JObject SharedChatGiftPaidUpgrade { get; set; }

    [JsonProperty("shared_chat_prime_paid_upgrade")]
    public JObject SharedChatPrimePaidUpgrade { get; set; }

    [JsonProperty("shared_chat_raid")]
    public JObject SharedChatRaid { get; set; }

    [JsonProperty("shared_chat_pay_it_forward")]
    public JObject SharedChatPayItForward { get; set; }

    [JsonProperty("shared_chat_announcement")]
    public JObject SharedChatAnnouncement { get; set; }
}
