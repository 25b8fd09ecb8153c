/*
 * Describes one gifted subscription on top of SubscriptionMessage: the gifter's totals, the
 * months, and the recipient's id and names. Each property reads the JSON key named in its
 * attribute. IsAnonymous, FromSubBomb and SubBombCount start as false, false and 0, so they keep
 * those values when the payload lacks their keys.
 */
using Newtonsoft.Json;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class SubscriptionGift : SubscriptionMessage
{
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; } = false;

    [JsonProperty("totalSubsGifted")]
    public int TotalSubsGifted { get; set; }

    [JsonProperty("cumulativeMonths")]
    public int CumulativeMonths { get; set; }

    [JsonProperty("monthsGifted")]
    public int MonthsGifted { get; set; }

    [JsonProperty("fromSubBomb")]
    public bool FromSubBomb { get; set; } = false;

    [JsonProperty("subBombCount")]
    public int SubBombCount { get; set; } = 0;

    [JsonProperty("recipientUserId")]
    public string RecipientUserId { get; set; }

    [JsonProperty("recipientUsername")]
    public string RecipientUsername { get; set; }

    [JsonProperty("recipientDisplayName")]
    public string RecipientDisplayName { get; set; }
}
