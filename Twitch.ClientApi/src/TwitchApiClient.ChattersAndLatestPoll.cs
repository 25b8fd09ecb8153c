/*
 * Collects every page of a list endpoint and turns the results into chatter users or a poll.
 * GetChatters and GetLatestPoll build a query URL and pass it to GetTwitchDataPaginatedAsync. That
 * method calls GetTwitchDataAsync in a loop, adding each page's cursor as an after parameter,
 * until the cursor runs out, a page comes back empty, the limit is reached or the server answers
 * 500.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// A limit below 1 means no cap. The cap is checked only after a whole page is added, so the
    /// result can pass it: with limit 50 and pages of 100, all 100 are returned.
    /// </summary>
    async Task<List<T>> GetTwitchDataPaginatedAsync<T>(string url, int limit)
    {
        var all = new List<T>();
        var after = string.Empty;
        var currentUrl = url ?? "";

        while (true)
        {
            ApiListResponse<List<T>> resp;

            try
            {
                resp = await GetTwitchDataAsync<ApiListResponse<List<T>>>(currentUrl);
            }
            catch (TwitchApiServerError e)
            {
                // A 500 ends paging and returns what was gathered so far, which may be empty.
                // Other server errors are rethrown.
                if (e.ErrorCode == HttpStatusCode.InternalServerError)
                {
                    return all;
                }

                throw;
            }

            bool hasMore;

            if (resp.Pagination != null && resp.Pagination.TryGetValue("cursor", out after))
            {
                // The cursor is added to the original url, not to currentUrl, so after parameters
                // never pile up. Because it is joined with &, url must already hold a query
                // string.
                currentUrl = url + "&after=" + after;
                hasMore = resp.Data != null && resp.Data.Count != 0;
            }
            else
            {
                hasMore = false;
            }

            if (resp.Data == null)
            {
                Log.Debug("No data returned from: " + currentUrl);
            }
            else
            {
                all.AddRange(resp.Data);
            }

            if (limit >= 1 && all.Count >= limit)
            {
                hasMore = false;
            }

            if (string.IsNullOrEmpty(after) || !hasMore)
            {
                return all;
            }
        }
    }

    public async Task<IEnumerable<TwitchUser>> GetChatters(string broadcasterId)
    {
        // The same id serves as broadcaster and moderator, as in TwitchApiClient.ChattersAndCheermotes's chatters call.
        var url = BaseUrl + "chat/chatters?broadcaster_id=" + broadcasterId + "&moderator_id=" + broadcasterId + "&first=1000";

        var data = await GetTwitchDataPaginatedAsync<UserRecord>(url, -1).ConfigureAwait(false);

        var viewers = new List<TwitchUser>();

        foreach (var chatter in data)
        {
            // Each chatter gets the Viewer role.
            var user = new TwitchUser
            {
                Id = chatter.Id,
                Name = chatter.Login,
                Display = chatter.Display,
                Role = ViewerRole.Viewer
            };

            viewers.Add(user);
        }

        return viewers;
    }

    public async Task<Poll> GetLatestPoll(string channelId, string channelName)
    {
        var url = BaseUrl + "polls?broadcaster_id=" + channelId + "&id=" + channelName;
        var res = await GetTwitchDataPaginatedAsync<Poll>(url, -1).ConfigureAwait(false);

        if (res.Count > 0)
        {
            // The first poll in the order the API returned.
            return res[0];
        }

        return null;
    }
}
