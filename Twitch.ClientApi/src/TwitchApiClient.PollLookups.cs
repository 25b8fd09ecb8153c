/*
 * Fetches Twitch API collections page by page and looks up polls and predictions by broadcaster.
 * CollectItems gathers pages by following the "cursor" value in each response's Data. The poll and
 * prediction lookups build query URLs and pass them to QueryApiResult, and the single-item lookups
 * take the first match or null.
 */
using Serilog;
using Twitch.Common;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    /// <summary>
    /// A maxItems below 1 means no limit. The limit is checked only after a whole page is added, so
    /// with maxItems 50 and pages of 20 the loop stops after three pages holding 60 items.
    /// </summary>
    public async Task<List<T>> CollectItems<T>(string uriString, int maxItems = -1)
    {
        var result = new List<T>();
        var cursor = string.Empty;
        var query = uriString ?? "";
        var hasNext = false;
        try
        {
            do
            {
                var queryResult = await GetApiCall<ApiResponse2<List<T>>>(query);
                if (queryResult.Result != null)
                {
                    result.AddRange(queryResult.Result);
                    // An empty page ends paging even if a cursor came back; a page without a cursor is the last.
                    hasNext = queryResult.Result.Count != 0 && queryResult.Data != null && queryResult.Data.TryGetValue("cursor", out cursor);
                }
                else
                {
                    hasNext = false;
                }

                // The cursor is appended with "&", so uriString must already contain a query
                // string; this next URL is built even after the last page.
                query = $"{uriString}&after={cursor}";
                Log.Debug("Requesting next page: " + query);
            }
            while (hasNext && !string.IsNullOrEmpty(cursor) && (result.Count < maxItems || maxItems < 1));
        }
        catch (TwitchApiError error)
        {
            // A server error partway through returns the items gathered so far; any other API
            // error is rethrown.
            if (error.ErrorCode == HttpStatusCode.InternalServerError)
                return result;
            throw;
        }

        return result;
    }

    public async Task<Prediction> GetPrediction(string broadcasterId, string predictionId)
    {
        var uri = $"{TwitchConstants.PredictionUrl}?broadcaster_id={broadcasterId}&id={predictionId}";
        var prediction = await QueryApiResult<Prediction>(uri, -1).ConfigureAwait(false);
        // Yields null when the lookup returns no items.
        return prediction.Count > 0 ? prediction[0] : null;
    }

    public async Task<Poll> GetPoll(string broadcasterId, string pollId)
    {
        var uri = $"{TwitchConstants.PollUrl}?broadcaster_id={broadcasterId}&id={pollId}";
        var poll = await QueryApiResult<Poll>(uri, -1).ConfigureAwait(false);
        return poll.Count > 0 ? poll[0] : null;
    }

    public async Task<List<Poll>> GetPolls(string broadcasterId)
    {
        var uri = $"{TwitchConstants.PollUrl}?broadcaster_id={broadcasterId}";
        var polls = await QueryApiResult<Poll>(uri, -1).ConfigureAwait(false);
        return polls;
    }
}
