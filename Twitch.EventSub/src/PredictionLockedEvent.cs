/*
 * Extends PredictionBase with the time a prediction was locked, read from a NotificationMessage.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class PredictionLockedEvent : PredictionBase
{
	[JsonProperty("locked_at")]
	public DateTime LockedAt { get; set; }

	public PredictionLockedEvent() { }

	public PredictionLockedEvent(NotificationMessage Event) : base(Event)
	{
		LockedAt = Event.LockedAt;
	}
}
