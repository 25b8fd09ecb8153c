/*
 * Extends SubscriptionMessage for a gifted subscription, mapping from JSON the gifter's anonymity
 * and total, month counts, whether it came from a sub bomb with its count, and the recipient's id,
 * username and display name.
 */
using Newtonsoft.Json;

public class SubGiftMessage : SubscriptionMessage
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
