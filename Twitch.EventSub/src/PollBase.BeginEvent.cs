using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Shared poll fields; JsonProperty names keep the serialized keys snake_case regardless of the C#
/// property names.
/// </summary>
[Serializable]
public class PollBase : EventArgs
{
	/// <summary>
	/// The poll ID.
	/// </summary>
	[JsonProperty("id")]
	public string Id { get; set; }

	/// <summary>
	/// The title of the poll.
	/// </summary>
	[JsonProperty("title")]
	public string Title { get; set; }

	/// <summary>
	/// The possible choices in the poll.
	/// </summary>
	[JsonProperty("choices")]
	public List<PollChoice> Choices { get; set; }

	/// <summary>
	/// The Channel Points voting settings of the poll.
	/// </summary>
	[JsonProperty("channel_points_voting")]
	public ChannelPointsVotingInfo ChannelPointsVoting { get; set; }

	/// <summary>
	/// The time that the poll was started.
	/// RFC3339 format.
	/// </summary>
	[JsonProperty("started_at")]
	public DateTime StartedAt { get; set; }

	public PollBase() { }

	/// <summary>
	/// Copies references, so Choices and ChannelPointsVoting are the same objects held by the
	/// payload.
	/// </summary>
	public PollBase(PollPayload Event)
	{
		Id = Event.Id;
		Title = Event.Title;
		Choices = Event.Choices;
		ChannelPointsVoting = Event.ChannelPointsVoting;
		StartedAt = Event.StartedAt;
	}
}

[Serializable]
public class PollBeginEvent : PollBase
{
	[JsonProperty("ends_at")]
	public DateTime EndsAt { get; set; }

	public PollBeginEvent() { }

	/// <summary>
	/// Base fills the shared poll fields before EndsAt is set here.
	/// </summary>
	public PollBeginEvent(ProfileChange Event) : base(Event)
	{
		EndsAt = Event.EndsAt;
	}
}
