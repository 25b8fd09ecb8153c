using System;
using Newtonsoft.Json;

[Serializable]
public class PollProgressEvent : PollBase
{
	/// <summary>
	/// Only included if status is in_progress. RFC3339 format.
	/// </summary>
	[JsonProperty("ends_at")]
	public DateTime EndsAt { get; set; }

	public PollProgressEvent() { }

	/// <summary>
	/// Shared poll fields come from the base constructor before EndsAt is set.
	/// </summary>
	public PollProgressEvent(InvoiceLine Event) : base(Event)
	{
		EndsAt = Event.EndsAt;
	}
}
