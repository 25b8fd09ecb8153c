/*
 * Newtonsoft.Json models for gift subscription events. GiftSummary holds the event totals, the
 * tier and a list of GiftSubscription entries, one for each recipient. GiftSubscription extends
 * MessageBase, so each entry also carries its message text, emotes and badges. Each property is
 * filled from the JSON key named in its attribute.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class GiftSummary : AnonymousMessage
{
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; }
    /// <summary>
    /// Read from the JSON key "gifts", not "giftCount".
    /// </summary>
    [JsonProperty("gifts")]
    public int GiftCount { get; set; }
    [JsonProperty("totalGifts")]
    public int TotalGifts { get; set; }
    [JsonProperty("subTier")]
    public ChannelHandle SubTier { get; set; }
    /// <summary>
    /// This list has no initializer, so it stays null when the JSON has no "giftSubs" key.
    /// </summary>
    [JsonProperty("giftSubs")]
    public List<GiftSubscription> GiftSubs { get; set; }
}

public class GiftSubscription : MessageBase
{
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; }
    [JsonProperty("totalSubsGifted")]
    public int TotalSubsGifted { get; set; }
    [JsonProperty("cumulativeMonths")]
    public int CumulativeMonths { get; set; }
    [JsonProperty("monthsGifted")]
    public int MonthsGifted { get; set; }
    [JsonProperty("fromSubBomb")]
    public bool FromSubBomb { get; set; }
    [JsonProperty("subBombCount")]
    public int SubBombCount { get; set; }
    [JsonProperty("recipientUserId")]
    public string RecipientUserId { get; set; }
    [JsonProperty("recipientUsername")]
    public string RecipientUsername { get; set; }
    [JsonProperty("recipientDisplayName")]
    public string RecipientDisplayName { get; set; }
}
