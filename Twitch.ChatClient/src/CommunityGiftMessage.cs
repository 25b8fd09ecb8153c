/*
 * Payload for a community gift read from JSON: whether the gifter is anonymous, both gift counts
 * and the subscription tier.
 */
using Twitch.Common.Enums;

using Newtonsoft.Json;

public class CommunityGiftMessage : JsonPayload
{
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; }

    [JsonProperty("gifts")]
    public int Gifts { get; set; }

    [JsonProperty("totalGifts")]
    public int TotalGifts { get; set; }

    [JsonProperty("subTier")]
    public SubscriptionTier SubTier { get; set; }
}
