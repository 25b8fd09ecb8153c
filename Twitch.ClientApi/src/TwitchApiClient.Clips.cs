/*
 * Builds Helix clip query URLs, either from a broadcaster and game or from a user, and fetches one
 * page of clips through GetSinglePageDataAsync. Both methods follow the same steps: collect
 * parameters in a dictionary, add an optional date window, size the page from the limit, turn the
 * dictionary into a query string, then fetch and trim. A limit of -1 means no trimming.
 */
using Common;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Returns clips for a broadcaster and a game.
    /// </summary>
    public async Task<List<ClipData>> GetTopClipsAsync(string broadcasterId, string gameId, DateTime startedAt = default(DateTime), DateTime endedAt = default(DateTime), int limit = -1)
    {
        var values = new Dictionary<string, string>();
        values.Add("broadcaster_id", broadcasterId);
        values.Add("game_id", gameId);

        // Dates are sent only as a pair. If either one is left at default, the whole window is
        // dropped.
        if (startedAt != default(DateTime) && endedAt != default(DateTime))
        {
            // The K specifier writes Z for UTC times and an offset for local ones, but nothing for
            // times of unspecified kind.
            values.Add("started_at", startedAt.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture));
            values.Add("ended_at", endedAt.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture));
        }

        int pageSize;
        // The page asks for ten more than the limit, capped at 100: limit 20 gives first=30, limit
        // 95 gives 100, and -1 gives 100.
        if (limit <= -1)
            pageSize = 100;
        else if (limit < 90)
            pageSize = limit + 10;
        else
            pageSize = 100;
        values.Add("first", pageSize.ToString());

        var sb = BaseUrl + "clips?" +
                 CoreClient.MapClient.MapToString(values);

        List<ClipData> data;
        if (limit == -1)
        {
            data = await GetSinglePageDataAsync<ClipData>(sb, -1).ConfigureAwait(false);
        }
        else if (limit > 0)
        {
            data = await GetSinglePageDataAsync<ClipData>(sb, limit).ConfigureAwait(false);
            // Cuts the extra rows back to the limit, so limit 20 returns at most 20 clips.
            data = data.Take(limit).ToList();
        }
        else
        {
            // A limit of 0, or any value below -1, returns an empty list without making a request.
            return new List<ClipData>();
        }

        // An empty result comes back as a new empty list rather than the fetched one.
        return data.Count > 0 ? data : new List<ClipData>();
    }

    /// <summary>
    /// Returns clips for a user.
    /// </summary>
    public async Task<List<ClipData>> GetClipsByIdAsync(string userId, DateTime startedAt = default(DateTime), DateTime endedAt = default(DateTime), int limit = -1)
    {
        var values = new Dictionary<string, string>();
        values.Add("user_id", userId);

        if (startedAt != default(DateTime) && endedAt != default(DateTime))
        {
            // RFC3339, as Helix takes it, whatever the machine culture.
            values.Add("started_at", startedAt.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture));
            values.Add("ended_at", endedAt.ToString("yyyy-MM-ddTHH:mm:ssK", CultureInfo.InvariantCulture));
        }

        int pageSize;
        // Same sizing as above with the branches reordered: limit 89 gives 99, and limit 90 gives
        // 100.
        if (limit <= -1)
            pageSize = 100;
        else if (limit >= 90)
            pageSize = 100;
        else
            pageSize = limit + 10;
        values.Add("first", pageSize.ToString());

        var sb = BaseUrl + "clips?" +
                 CoreClient.MapClient.MapToString(values);

        List<ClipData> data;
        if (limit == -1)
        {
            data = await GetSinglePageDataAsync<ClipData>(sb, -1).ConfigureAwait(false);
        }
        else if (limit > 0)
        {
            data = await GetSinglePageDataAsync<ClipData>(sb, limit).ConfigureAwait(false);
            data = data.Take(limit).ToList();
        }
        else
        {
            // As in GetTopClipsAsync, a limit of 0 or below -1 skips the request.
            return new List<ClipData>();
        }

        return data.Count > 0 ? data : new List<ClipData>();
    }
}
