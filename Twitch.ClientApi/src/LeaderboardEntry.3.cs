/*
 * Maps one leaderboard row from JSON: user id, login and display name, plus an integer rank and
 * score.
 */
using Newtonsoft.Json;
public class LeaderboardEntry
{
    public LeaderboardEntry() { }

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
