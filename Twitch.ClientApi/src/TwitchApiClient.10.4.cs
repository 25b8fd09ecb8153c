/*
 * Ends polls and predictions and fetches entries and analytics pages through shared request
 * helpers of this class. Both end methods build a JSON body, send it through the same helper, and
 * return the first item of the response's data list, or null when that list is empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient {
	public async Task<Poll> EndPollAsync(string broadcasterId, string title, PollEndType endType) {
		// Only the enum's default value selects the first status string; every other PollEndType
		// value maps to the second.
		var status = endType == default(PollEndType) ? Module.r<string>(-428456708) : Module.p<string>(1084445516);

		var requestBody = new JObject {
			[Module.r<string>(-472847417)] = broadcasterId,
			[Module.o<string>(-188856759)] = title,
			["status"] = status
		};

		var response = await _aOYUpOGF02QUKolAqcq1YT1kE8q<ApiResponse<Poll>>(Module.o<string>(270001863), requestBody).ConfigureAwait(false);
		// An empty result yields null rather than throwing, so callers must check for null.
		if (response._Jm1221JASzD6PCkncUL1I8dVsyp.Count <= 0) {
			return null;
		}

		var poll = response._Jm1221JASzD6PCkncUL1I8dVsyp[0];
		return poll;
	}

	public async Task<Prediction> EndPredictionAsync(string broadcasterId, Guid predictionId, PredictionEndType endType, Guid? outcomeId = null) {
		// Status is the enum name upper-cased, so PredictionEndType.Resolved sends "RESOLVED".
		var requestBody = new JObject {
			["broadcaster_id"] = broadcasterId,
			["id"] = predictionId.ToString(Module.p<string>(-953182048)),
			["status"] = endType.ToString().ToUpperInvariant()
		};

		if (endType == PredictionEndType.Resolved) {
			// A resolved prediction with no outcomeId sends Guid.Empty instead of failing here.
			var winningOutcomeId = outcomeId ?? Guid.Empty;
			requestBody[Module.r<string>(-318287907)] = winningOutcomeId.ToString(Module.o<string>(-1448765888));
		}

		var response = await _aOYUpOGF02QUKolAqcq1YT1kE8q<ApiResponse<Prediction>>("predictions", requestBody).ConfigureAwait(false);
		if (response._Jm1221JASzD6PCkncUL1I8dVsyp.Count <= 0) {
			return null;
		}

		var prediction = response._Jm1221JASzD6PCkncUL1I8dVsyp[0];

		return prediction;
	}

	public async Task<List<ApiEntry>> GetAllEntriesAsync() {
		var entries = await _IXHrH8YB6VIB0WqGmCeFO2z0VEwA<ApiEntry>(Module.o<string>(128772040), -1).ConfigureAwait(false);
		return entries;
	}

	public async Task<AnalyticsPage> GetAnalyticsPageAsync(int limit) {
		var page = await _y7rjK3RtyjgcrTn38YBmFfBgpJh(Module.o<string>(-1755788620), limit).ConfigureAwait(false);
		return page;
	}
}
