/*
 * Builds requests for a partial API client and hands them to shared helpers. The two fetch methods
 * differ only in the key they pass to GetSubscriptionAsync. One method queries a single typed
 * response. The clip method assembles query parameters, picks a page size from its limit, gathers
 * pages through GetAllPagesAsync, and returns an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    internal async Task<LeaderboardResponse> FetchAsync(int pageSize)
    {
        return await GetSubscriptionAsync(Module.r<string>(-1101884573), pageSize).ConfigureAwait(false);
    }

    internal async Task<LeaderboardResponse> FetchTokenAsync(int pageSize)
    {
        return await GetSubscriptionAsync(Module.p<string>(-24883231), pageSize).ConfigureAwait(false);
    }

    internal async Task<EventSubResponse> GetEventSubAsync()
    {
        string type = Module.o<string>(948183123);
        return await QueryAsync<EventSubResponse>(type).ConfigureAwait(false);
    }

    public async Task<List<ClipData>> GetClipListAsync(string broadcasterId, string cursor, DateTime startedAfter, DateTime endedAt, int limit)
    {
        var res = new List<ClipData>();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(Module.r<string>(-1528304124), broadcasterId);
        parameters.Add(Module.q<string>(799509691), cursor);

        // The date pair is added only when both bounds are set; each query value is formatted
        // from its own bound.
        if (startedAfter != DateTime.MinValue && endedAt != DateTime.MinValue)
        {
            parameters.Add(Module.p<string>(-88730960), startedAfter.ToString(Module.p<string>(2070407208)));
            parameters.Add(Module.o<string>(441811506), endedAt.ToString(Module.p<string>(2070407208)));
        }

        // Requests ten more than asked, capped at 100: limit 20 gives 30, and limit 95 or -1 gives
        // 100; limit 0 gives 10, but no request is made below.
        var toRequest = (limit <= -1 || limit >= 90) ? 100 : (limit + 10);
        parameters.Add(Module.p<string>(-1554974597), toRequest.ToString());
        string url = Module.p<string>(540315842) + QueryBuilder.BuildQueryString(parameters);

        List<ClipData> lastCallData = null;
        // Only -1 and positive limits fetch anything; 0 and values below -1 leave the result
        // empty.
        if (limit == -1)
        {
            lastCallData = await GetAllPagesAsync<ClipData>(url, -1).ConfigureAwait(false);
        }
        else if (limit > 0)
        {
            lastCallData = await GetAllPagesAsync<ClipData>(url, limit).ConfigureAwait(false);
            // Cuts the over-requested items back to exactly limit items.
            lastCallData = lastCallData.Take(limit).ToList();
        }

        // A null or empty fetch keeps the fresh empty list, so callers never receive null.
        if (lastCallData != null && lastCallData.Count > 0)
        {
            res = lastCallData;
        }

        return res;
    }
}
