/*
 * Represents one ranked user row of a leaderboard as read from JSON, with rank and score held as
 * whole numbers.
 */
using Newtonsoft.Json;

public class LeaderboardEntry
{
    [JsonProperty("user_id")]
    public string Id { get; set; }
    [JsonProperty("user_login")]
    public string Name { get; set; }
    [JsonProperty("user_name")]
    public string Display { get; set; }
    [JsonProperty("rank")]
    public int Rank { get; set; }
    [JsonProperty("score")]
    public int Score { get; set; }
}
