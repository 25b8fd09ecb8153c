/*
 * Subscription streak data that adds cumulative and streak month counts to MessageBase.
 */
using Newtonsoft.Json;

public class SubStreakInfo : MessageBase
{
    [JsonProperty("cumulativeMonths")]
    public int CumulativeMonths { get; set; }
    [JsonProperty("shareStreak")]
    public bool ShareStreak { get; set; }
    [JsonProperty("streakMonths")]
    public int StreakMonths { get; set; }
}
