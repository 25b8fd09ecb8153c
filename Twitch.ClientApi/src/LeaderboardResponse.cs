/*
 * Maps a leaderboard payload: the list of entries, the date range it covers and a total count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class LeaderboardResponse
{
    public LeaderboardResponse() { }

    /// <summary>
    /// Stays null when the JSON has no "data" key.
    /// </summary>
    [JsonProperty("data")]
    public List<LeaderboardEntry> Data { get; set; }

    [JsonProperty("date_range")]
    public DateRange DateRange { get; set; }

    [JsonProperty("total")]
    public int Total { get; set; }
}
