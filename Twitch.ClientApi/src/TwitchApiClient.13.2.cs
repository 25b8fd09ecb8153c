/*
 * Fetches Twitch clips for a game through GetList and returns at most a requested number of them.
 * Both overloads follow the same flow: they collect query parameters, choose a page size, build
 * the endpoint with QueryStringBuilder.Unravel, and then fetch either without a limit (-1) or with
 * a cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// https://dev.twitch.tv/docs/api/reference#get-clips
    /// </summary>
    /// <param name="first">Maximum number of objects to return, -1 for no limit.</param>
    public async Task<List<ClipData>> GetClips(string gameID, DateTime startedAt = new DateTime(), DateTime endedAt = new DateTime(), int first = 20)
    {
        var queryParams = new Dictionary<string, string>();

        queryParams.Add("game_id", gameID);

        // The date range is sent only when both dates differ from default(DateTime); a single date
        // on its own is dropped.
        if (startedAt != new DateTime() && endedAt != new DateTime())
        {
            // Invariant format info keeps the date text the same under any current culture.
            queryParams.Add("started_at", startedAt.ToString(System.Globalization.DateTimeFormatInfo.InvariantInfo));
            queryParams.Add("ended_at", endedAt.ToString(System.Globalization.DateTimeFormatInfo.InvariantInfo));
        }

        // When first is 0 to 89, the page size is ten more than first; otherwise it is 100. For
        // example, first=20 gives 30, and first=-1 or first=150 gives 100.
        var pageSize = first > -1 && first < 90 ? first + 10 : 100;
        queryParams.Add("first", pageSize.ToString());

        var endpoint = $"/clips{QueryStringBuilder.Unravel(queryParams)}";
        List<ClipData> clps;
        // A value of -1 means no limit and is passed on to GetList unchanged.
        if (first == -1)
        {
            clps = await GetList<ClipData>(endpoint, -1).ConfigureAwait(false);
        }
        else
        {
            // Zero, and negatives below -1, return an empty list without sending a request.
            if (first <= 0)
                return new List<ClipData>();
            clps = await GetList<ClipData>(endpoint, first).ConfigureAwait(false);
            // Take trims the padded page back to exactly first items.
            clps = clps.Take(first).ToList();
        }
        // An empty result becomes a fresh empty list, so callers get a list rather than null.
        return clps != null && clps.Count > 0 ? clps : new List<ClipData>();
    }

    /// <summary>
    /// https://dev.twitch.tv/docs/api/reference#get-clips
    /// </summary>
    /// <param name="first">Maximum number of objects to return, -1 for no limit.</param>
    public async Task<List<ClipData>> GetClips(string gameID, string filter, DateTime startedAt, DateTime endedAt, int first)
    {
        var queryParams = new Dictionary<string, string>();

        queryParams.Add("game_id", gameID);
        queryParams.Add("", filter);

        // This overload uses the same both-dates rule as the first one.
        if (startedAt != new DateTime() && endedAt != new DateTime())
        {
            queryParams.Add("started_at", startedAt.ToString());
            queryParams.Add("ended_at", endedAt.ToString());
        }

        // This overload uses the same padding, so first=50 asks for 60 per page.
        var pageSize = first > -1 && first < 90 ? first + 10 : 100;
        queryParams.Add("first", pageSize.ToString());

        var endpoint = $"/clips{QueryStringBuilder.Unravel(queryParams)}";
        List<ClipData> clps;
        if (first == -1)
        {
            clps = await GetList<ClipData>(endpoint, -1).ConfigureAwait(false);
        }
        else
        {
            if (first <= 0)
                return new List<ClipData>();
            clps = await GetList<ClipData>(endpoint, first).ConfigureAwait(false);
            clps = clps.Take(first).ToList();
        }
        return clps != null && clps.Count > 0 ? clps : new List<ClipData>();
    }
}
