/*
 * Extends SubscriptionMessage with a resubscription's cumulative months, streak months and whether
 * the streak is shared.
 */
using Newtonsoft.Json;

public class ResubMessage : SubscriptionMessage
{
    [JsonProperty("cumulativeMonths")]
    public int CumulativeMonths { get; set; }

    [JsonProperty("shareStreak")]
    public bool ShareStreak { get; set; }

    [JsonProperty("streakMonths")]
    public int StreakMonths { get; set; }
}
