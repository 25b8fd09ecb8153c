/*
 * Fetches poll records through a paged GET loop. Each public method builds a URL from fixed
 * fragments and the broadcaster id, then hands it to ApiRequestAsync, which follows pagination
 * cursors and merges the pages into one list.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Twitch.Common.Exceptions;
using Poll = Twitch.Common.Models.Api.Poll;

public partial class TwitchApiClient
{
    public async Task<Poll> GetPollData(string broadcasterId, string accessToken)
    {
        string url = Module.s<string>(129132559) + broadcasterId + Module.r<string>(800436359) + accessToken;
        var res = await ApiRequestAsync<Poll>(url, -1).ConfigureAwait(false);
        // An empty result yields null rather than throwing.
        return res.Count > 0 ? res[0] : null;
    }

    public async Task<List<Poll>> GetPolls(string broadcasterId)
    {
        string url = Module.o<string>(831786296) + broadcasterId + Module.q<string>(1531407827);
        // A limit of -1 disables the cap, so every page is gathered.
        return await ApiRequestAsync<Poll>(url, -1).ConfigureAwait(false);
    }

    private async Task<List<T>> ApiRequestAsync<T>(string path, int limit)
    {
        var items = new List<T>();
        string cursor = string.Empty;
        string url = path ?? "";
        bool hasMore;
        do
        {
            PagedResponse<List<T>> res;
            try
            {
                res = await GetAsync<PagedResponse<List<T>>>(url);
            }
            catch (TwitchApiServerError b) when (b.ErrorCode == HttpStatusCode.InternalServerError)
            {
                // A 500 ends paging early, returning the pages gathered so far instead of
                // throwing.
                return items;
            }

            if (res.Pagination != null)
            {
                // When the key is absent, TryGetValue sets cursor to null, which ends the loop.
                res.Pagination.TryGetValue(Module.p<string>(-257762225), out cursor);
                // The next URL is built from the original path, so cursors never pile up.
                url = path + Module.p<string>(-157970008) + cursor;
                hasMore = res.Data != null && res.Data.Count != 0;
            }
            else
            {
                hasMore = false;
            }

            if (res.Data != null)
            {
                items.AddRange(res.Data);
            }
            else
            {
                Serilog.Log.Debug(Module.o<string>(602081434) + url);
            }

            // Whole pages are added before this check, so limit 5 with 20-item pages returns 20.
            if (limit >= 1 && items.Count >= limit)
            {
                break;
            }
        }
        while (!string.IsNullOrEmpty(cursor) && hasMore);

        return items;
    }
}
