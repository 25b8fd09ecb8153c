/*
 * Extends the partial API client with request helpers. The first builds a JSON body describing how
 * a prediction ends, posts it, and returns the first returned item. The other three only pass
 * fixed endpoint strings and arguments to the client's shared paged-list, leaderboard and request
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<Prediction> EndPredictionAsync(PredictionEndType endType, string predictionId, Guid entityId, Guid? optionalOutcomeId)
	{
		// The enum name is uppercased, so Resolved is sent as "RESOLVED" in result-type.
		string text = endType.ToString().ToUpperInvariant();
		JObject jObject = new JObject();
		jObject.Add("title", predictionId);
		jObject.Add("prediction-content-guid", entityId.ToString("D"));
		jObject.Add("result-type", text);
		JObject id = jObject;
		// Only a resolved ending adds outcome-guid; a null outcome id is sent as Guid.Empty.
		if (endType == PredictionEndType.Resolved)
		{
			Guid guid = optionalOutcomeId ?? Guid.Empty;
			id["outcome-guid"] = guid.ToString("D");
		}
		ApiResponse<Prediction> result = await SendJsonAsync<ApiResponse<Prediction>>("predictions/outcomes", id).ConfigureAwait(false);
		// Returns the first item of the response data, or null when that list is empty.
		return result.Data.Count > 0 ? result.Data[0] : null;
	}

	public async Task<List<PredictionSummary>> GetItemsAsync()
	{
		return await GetPagedListAsync<PredictionSummary>("resources/emoticons", -1).ConfigureAwait(false);
	}

	public async Task<LeaderboardResponse> FetchPredictionAsync(int limit)
	{
		return await GetLeaderboardAsync("chatters", limit).ConfigureAwait(false);
	}

	private async Task<T> SendRequestAsync<T>(string endpoint)
	{
		return await SendApiRequestAsync<T>(endpoint, "request-method", null, "request-content-type").ConfigureAwait(false);
	}
}
