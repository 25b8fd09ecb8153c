/*
 * Wraps Twitch API calls: two read a list or a single value, and two post JSON bodies for a
 * prediction or a poll, returning the first entry of the response data or null. Paths and field
 * names come from numbered Module lookups. Every await uses ConfigureAwait(false), so
 * continuations do not resume on the caller's context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<List<ApiItem>> GetItemListAsync()
	{
		string path = Module.r<string>(935331975);
		List<ApiItem> items = await this.GetListAsync<ApiItem>(path, -1).ConfigureAwait(false);

		return items;
	}

	public async Task<ApiValue> RequestValueAsync(int limit)
	{
		ApiValue value = await this.GetValueAsync(Module.o<string>(-510991615), limit).ConfigureAwait(false);

		return value;
	}

	public async Task<Prediction> RequestPredictionAsync(PredictionEndType endType, string title, Guid predictionId, Guid? optionalGuid)
	{
		// The enum name is upper-cased, so a member named Resolved would be sent as RESOLVED.
		string status = endType.ToString().ToUpperInvariant();
		JObject body = new JObject();
		body.Add(Module.o<string>(1729745155), title);
		body.Add(Module.o<string>(1723953552), predictionId.ToString(Module.s<string>(-439286026)));
		body.Add(Module.p<string>(1128833428), status);

		// Only the default (zero) end type adds this field; a null optionalGuid is sent as
		// Guid.Empty.
		if (endType == default(PredictionEndType))
			body[Module.p<string>(-367193811)] = (optionalGuid ?? Guid.Empty).ToString(Module.o<string>(308681333));

		ApiResponse<Prediction> response = await this.PostJsonAsync<ApiResponse<Prediction>>(Module.r<string>(1013523197), body).ConfigureAwait(false);
		// An empty data list yields null instead of throwing.
		return response.data.Count > 0 ? response.data[0] : null;
	}

	public async Task<Poll> RequestPollAsync(ArchiveState mode, string title, string choices)
	{
		// The default ArchiveState picks the first state string, and any other value picks the
		// second.
		var state = mode == default(ArchiveState)
			? Module.p<string>(-174079390)
			: Module.q<string>(-238189288);
		var body = new JObject();
		body.Add(Module.s<string>(-1231800028), title);
		body.Add(Module.s<string>(-292644447), choices);
		body.Add(Module.q<string>(793110441), state);

		var response = await this.PostJsonAsync<ApiResponse<Poll>>(Module.o<string>(-778424328), body).ConfigureAwait(false);
		return response.data.Count > 0 ? response.data[0] : null;
	}
}
