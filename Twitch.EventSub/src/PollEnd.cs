/*
 * Extends PollBase with a finished poll's status, its end time and the choice that got the most
 * votes.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
public class PollEnd : PollBase
{
	[JsonProperty("status")]
	public string Status { get; set; }

	[JsonProperty("ended_at")]
	public DateTime EndedAt { get; set; }

	[JsonProperty("winningChoice")]
	public PollChoice WinningChoice { get; set; }

	public PollEnd() { }

	public PollEnd(LoginAttempt Event) : base(Event)
	{
		Status = Event.Status;
		EndedAt = Event.EndedAt;
		// The sort is stable, so if two choices tie on 5 votes, the one listed first wins. An
		// empty Choices list makes First throw.
		WinningChoice = Event.Choices.OrderByDescending(choice => choice.Votes).First();
	}
}
