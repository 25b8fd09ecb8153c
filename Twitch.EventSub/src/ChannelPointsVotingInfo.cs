using Newtonsoft.Json;

/// <summary>
/// The Channel Points (or Bits) voting settings of a poll event.
/// </summary>
public class ChannelPointsVotingInfo
{
    [JsonProperty("is_enabled")]
    public bool IsEnabled { get; set; }

    [JsonProperty("amount_per_vote")]
    public int AmountPerVote { get; set; }
}
