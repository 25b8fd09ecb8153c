/*
 * Fetches lists of clips for a broadcast, optionally narrowed to a time window and, in the second
 * method, also filtered by a game_id value. Each method builds a dictionary of query parameters
 * and turns it into a "clips" query string. It hands that string to the shared GetPagedAsync
 * helper, then trims the combined result to the caller's limit. A limit of -1 asks for all pages
 * with no cap.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// A limit of -1 means no cap. Any other value at or below zero returns an empty list without
    /// sending a request.
    /// </summary>
    public async Task<List<ClipData>> GetActiveStreamsClipsAsync(string broadcastID, DateTime startedAt = default(DateTime),
        DateTime endedAt = default(DateTime), int limit = 100)
    {
        var queryParameters = new Dictionary<string, string>();

        queryParameters.Add("broadcast_id", broadcastID);

        // The window is sent only when both ends are set, so a single bound on its own is dropped.
        // Times are written as given with a literal Z and are not converted to UTC.
        if (startedAt != default(DateTime) && endedAt != default(DateTime))
        {
            queryParameters.Add("started_at", startedAt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", DateTimeFormatInfo.InvariantInfo));
            queryParameters.Add("ended_at", endedAt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", DateTimeFormatInfo.InvariantInfo));
        }

        //Server is ignoring limits smaller then 10 so we need to do it ourselves
        var requestLimit = limit <= -1 || limit >= 90 ? 100 : limit + 10;

        // requestLimit is set just above: a limit of 5 sends 15, while a limit of 95 or -1 sends
        // 100.
        queryParameters.Add("limit", requestLimit.ToString());

        var queryString = "clips" + QueryStringBuilder.BuildQueryString(queryParameters);

        List<ClipData> result;

        if (limit != -1)
        {
            // This branch catches 0 and any value below -1, such as -5, which also produced a
            // requestLimit of 100 above.
            if (limit <= 0)
                return new List<ClipData>();

            result = await GetPagedAsync<ClipData>(queryString, limit).ConfigureAwait(false);
            // Take trims the extra clips from the padded request, so a limit of 5 with 15 fetched
            // returns 5.
            result = result.Take(limit).ToList();
        }
        else
        {
            result = await GetPagedAsync<ClipData>(queryString, -1).ConfigureAwait(false);
        }

        return result.Count > 0 ? result : new List<ClipData>();
    }

    /// <summary>
    /// Follows the same flow as GetActiveStreamsClipsAsync, adding gameName as game_id. The limit
    /// and time-window rules are the same.
    /// </summary>
    public async Task<List<ClipData>> GetActiveGameStreamsClipsAsync(string gameName, string broadcastID, DateTime startedAt = default(DateTime),
        DateTime endedAt = default(DateTime), int limit = 100)
    {
        var queryParameters = new Dictionary<string, string>();

        queryParameters.Add("game_id", gameName);

        queryParameters.Add("broadcast_id", broadcastID);

        if (startedAt != default(DateTime) && endedAt != default(DateTime))
        {
            queryParameters.Add("started_at", startedAt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", DateTimeFormatInfo.InvariantInfo));
            queryParameters.Add("ended_at", endedAt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", DateTimeFormatInfo.InvariantInfo));
        }

        //Server is ignoring limits smaller then 10 so we need to do it ourselves
        var requestLimit = limit <= -1 || limit >= 90 ? 100 : limit + 10;

        queryParameters.Add("limit", requestLimit.ToString());

        var queryString = "clips" + QueryStringBuilder.BuildQueryString(queryParameters);

        List<ClipData> result;

        if (limit != -1)
        {
            if (limit <= 0)
                return new List<ClipData>();

            result = await GetPagedAsync<ClipData>(queryString, limit).ConfigureAwait(false);
            // This trims the padded over-request back down to limit.
            result = result.Take(limit).ToList();
        }
        else
        {
            result = await GetPagedAsync<ClipData>(queryString, -1).ConfigureAwait(false);
        }

        return result.Count > 0 ? result : new List<ClipData>();
    }
}
