/*
 * Extends PredictionBase with a LocksAt time, copied from a TagGroup alongside the shared
 * prediction fields.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class PredictionProgressEvent : PredictionBase
{
	[JsonProperty("locks_at")]
	public DateTime LocksAt { get; set; }

	public PredictionProgressEvent() : base()
	{
	}

	public PredictionProgressEvent(TagGroup Event) : base(Event)
	{
		LocksAt = Event.LocksAt;
	}
}
