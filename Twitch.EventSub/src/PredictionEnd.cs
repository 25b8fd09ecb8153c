/*
 * Extends PredictionBase with how a prediction ended, then resolves the winning outcome by
 * matching its ID against the outcomes the base copied.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
public class PredictionEnd : PredictionBase
{
	[JsonProperty("status")]
	public string Status { get; set; }

	[JsonProperty("ended_at")]
	public DateTime EndedAt { get; set; }

	[JsonProperty("winning_outcome_id")]
	public string WinningOutcomeId { get; set; }

	[JsonProperty("winning_outcome")]
	public PredictionOutcome WinningOutcome { get; set; }

	public PredictionEnd() : base() { }

	public PredictionEnd(ProductReview Event) : base(Event)
	{
		Status = Event.Status;
		EndedAt = Event.EndedAt;
		WinningOutcomeId = Event.WinningOutcomeId;
		// This relies on the base constructor having set Outcomes first. It yields null when
		// Outcomes is null or when no outcome's Id equals WinningOutcomeId.
		WinningOutcome = Outcomes?.FirstOrDefault(outcome => outcome.Id == WinningOutcomeId);
	}
}
