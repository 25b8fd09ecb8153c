/*
 * Reads paged lists from the API and picks single items from them. Each getter passes a path built
 * from its IDs to FetchListAsync with no item cap, and the single-item getters take the first
 * result or null. FetchListAsync requests a page, adds its items, and builds the next request from
 * the returned cursor until paging ends.
 */
using Serilog;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<Prediction> GetPredictionAsync(string channelId, string predictionId)
	{
		var response = await FetchListAsync<Prediction>("" + channelId + "" + predictionId, -1).ConfigureAwait(false);

		// An empty list gives null instead of throwing.
		return response.Count > 0 ? response[0] : null;
	}

	public async Task<Poll> GetPollAsync(string channelId, string pollId)
	{
		var response = await FetchListAsync<Poll>("" + channelId + "" + pollId, -1).ConfigureAwait(false);

		return response.Count > 0 ? response[0] : null;
	}

	public async Task<List<Poll>> GetPollsAsync(string channelId)
	{
		var response = await FetchListAsync<Poll>("" + channelId + "", -1).ConfigureAwait(false);

		return response;
	}

	public async Task<List<T>> FetchListAsync<T>(string Prefix, int PageIndex)
	{
		var items = new List<T>();
		string cursor = string.Empty,
			pageToken = Prefix ?? "";
		bool hasMore = false;

		do
		{
			_LcOT9WOAhnITlLccoXbS5yGjoVQ<List<T>> request;
			try
			{
				request = await _XhJGHffCNs2ykCrdBaN69tlNqck<_LcOT9WOAhnITlLccoXbS5yGjoVQ<List<T>>>(pageToken);
			}
			catch (TwitchApiServerError serverError)
			{
				// A 500 error stops paging and returns the pages already collected; other server
				// errors are rethrown.
				if (serverError.ErrorCode == HttpStatusCode.InternalServerError)
				{
					return items;
				}
				throw;
			}

			if (request._nZkDGSJMKljYtr4YfMNRFibOUfDb != null &&
				request._nZkDGSJMKljYtr4YfMNRFibOUfDb.TryGetValue("cursor", out cursor))
			{
				pageToken = $"{Prefix}?first=20&after={cursor}";
				hasMore = request._cADH9gJNs94q0sHjPa2ELc6vtWA.Count != 0;
			}
			else
			{
				hasMore = false;
			}

			if (request._cADH9gJNs94q0sHjPa2ELc6vtWA != null)
			{
				items.AddRange(request._cADH9gJNs94q0sHjPa2ELc6vtWA);
			}

			Log.Debug("" + pageToken);

			// A PageIndex below 1 means no cap; with 30, paging stops once 30 or more items are
			// held, so the result can exceed 30.
			if (PageIndex >= 1 && items.Count >= PageIndex)
			{
				hasMore = false;
			}
		} while (!string.IsNullOrEmpty(cursor) && hasMore);

		return items;
	}
}
