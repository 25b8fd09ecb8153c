/*
 * Holds the id, title, outcomes and start time that the prediction event classes share, copied
 * from a PredictionPayload. Adds the lock time for a prediction whose lock is scheduled.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class PredictionBase : EventArgs
{
	[JsonProperty("id")]
	public string Id { get; set; }

	[JsonProperty("title")]
	public string Title { get; set; }

	[JsonProperty("outcomes")]
	public List<PredictionOutcome> Outcomes { get; set; }

	[JsonProperty("started_at")]
	public DateTime StartedAt { get; set; }

	public PredictionBase() { }

	public PredictionBase(PredictionPayload Event)
	{
		Id = Event.Id;
		Title = Event.Title;
		Outcomes = Event.Outcomes;
		StartedAt = Event.StartedAt;
	}
}

[Serializable]
public class PredictionLockScheduledEvent : PredictionBase
{
	[JsonProperty("locks_at")]
	public DateTime LocksAt { get; set; }

	public PredictionLockScheduledEvent() : base()
	{
	}

	/// <summary>
	/// The SessionToken goes to PredictionBase's constructor for the shared fields, and only
	/// LocksAt is read from it here.
	/// </summary>
	public PredictionLockScheduledEvent(SessionToken Event) : base(Event)
	{
		LocksAt = Event.LocksAt;
	}
}
