using Newtonsoft.Json;

/// <summary>
/// One choice of a poll event (PollEnd picks the one with the most votes).
/// </summary>
public class PollChoice
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("votes")]
    public int Votes { get; set; }

    [JsonProperty("bits_votes")]
    public int BitsVotes { get; set; }

    [JsonProperty("channel_points_votes")]
    public int ChannelPointsVotes { get; set; }
}
