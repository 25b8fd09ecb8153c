/*
 * Holds one page of leaderboard entries read from JSON, with its date range and total count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class AnalyticsReport
{
    [JsonProperty("data")]
    public List<LeaderboardEntry> Data { get; set; }
    [JsonProperty("date_range")]
    public DateRange DateRange { get; set; }
    [JsonProperty("total")]
    public int Total { get; set; }
}
