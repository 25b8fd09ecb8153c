using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The poll fields shared by the channel.poll.begin, progress and end event bodies (PollBase copies them).
/// </summary>
public class PollPayload
{
    [JsonProperty("broadcaster_user_id")]
    public string BroadcasterUserId { get; set; }

    [JsonProperty("broadcaster_user_login")]
    public string BroadcasterUserLogin { get; set; }

    [JsonProperty("broadcaster_user_name")]
    public string BroadcasterUserName { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("choices")]
    public List<PollChoice> Choices { get; set; }

    [JsonProperty("bits_voting")]
    public ChannelPointsVotingInfo BitsVoting { get; set; }

    [JsonProperty("channel_points_voting")]
    public ChannelPointsVotingInfo ChannelPointsVoting { get; set; }

    [JsonProperty("started_at")]
    public DateTime StartedAt { get; set; }
}
