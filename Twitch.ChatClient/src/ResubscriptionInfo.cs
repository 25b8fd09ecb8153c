/*
 * Adds cumulative months, a share-streak flag and streak months to the fields of
 * SubscriptionMessage.
 */
using Newtonsoft.Json;

public class ResubscriptionInfo : SubscriptionMessage
{
    [JsonProperty("cumulativeMonths")]
    public int CumulativeMonths { get; set; }

    [JsonProperty("shareStreak")]
    public bool ShareStreak { get; set; }

    [JsonProperty("streakMonths")]
    public int StreakMonths { get; set; }
}
