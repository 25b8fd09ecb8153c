/*
 * One leaderboard row read from JSON: the user's id, login and display name, with a rank and a
 * score.
 */
using Newtonsoft.Json;

public class LeaderboardEntry
{
    private string _id;
    private string _name;
    private string _display;
    private int _rank;
    private int _score;

    [JsonProperty("user_id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    [JsonProperty("user_login")]
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    [JsonProperty("user_name")]
    public string Display
    {
        get { return _display; }
        set { _display = value; }
    }

    /// <summary>
    /// Rank and Score are Int32, so a missing key leaves 0 and a value outside the Int32 range
    /// cannot be read into them.
    /// </summary>
    [JsonProperty("rank")]
    public int Rank
    {
        get { return _rank; }
        set { _rank = value; }
    }

    [JsonProperty("score")]
    public int Score
    {
        get { return _score; }
        set { _score = value; }
    }
}
