/*
 * Builds a clip query for one broadcaster, appends it to the clips path and passes the URL to the
 * shared paged fetch, which gathers the requested number of clips or every page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<ClipData>> GetClipsAsync(string filterId, string cursor, DateTime from, DateTime endDate, int count)
    {
        var query = new Dictionary<string, string>();
        query.Add("broadcaster_id", filterId);
        query.Add("after", cursor);
        // The date range is sent only when both bounds are set, so a single bound is dropped.
        if (from != default(DateTime) && endDate != default(DateTime))
        {
            query.Add("started_at", from.ToString("yyyy-MM-ddTHH:mm:ssZ"));
            query.Add("ended_at", endDate.ToString("yyyy-MM-ddTHH:mm:ssZ"));
        }

        // Page size is count plus ten, capped at 100: a count of 20 asks for 30, while -1 or any
        // count of 90 and above asks for 100.
        int first = (count <= -1 || count >= 90) ? 100 : count + 10;
        query.Add("first", first.ToString());

        string url = ConcatUrl("twitch/clips/total", SerializeQuery(query));

        List<ClipData> clips;
        // Minus one fetches all pages, while zero or other negatives return an empty list without
        // any request.
        if (count == -1)
        {
            clips = await GetPagedListAsync<ClipData>(url, -1).ConfigureAwait(false);
        }
        else if (count > 0)
        {
            clips = await GetPagedListAsync<ClipData>(url, count).ConfigureAwait(false);
            clips = clips.Take(count).ToList();
        }
        else
        {
            return new List<ClipData>();
        }

        if (clips.Count <= 0)
        {
            return new List<ClipData>();
        }
        return clips;
    }

    internal static string SerializeQuery(IDictionary<string, string> query)
    {
        return QueryHelper.ToQueryString(query);
    }

    internal static string ConcatUrl(string path, string query)
    {
        return path + query;
    }
}
