using Twitch.Common.Models;
using Newtonsoft.Json;
using Twitch.Common.Enums;

/// <summary>
/// Record for a batch of gifted subscriptions, read from JSON by field name.
/// </summary>
public class GiftSubscriptionInfo : UserEventArgs
{
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; } = false;

    [JsonProperty("gifts")]
    public int Gifts { get; set; }

    [JsonProperty("totalGifts")]
    public int TotalGifts { get; set; }

    [JsonProperty("subTier")]
    public SubscriptionTier SubTier { get; set; }

    /// <summary>The single gifts of this batch, attached by the gift grouping (ChannelSession).</summary>
    public System.Collections.Generic.List<SubscriptionGift> Messages { get; set; }
}
