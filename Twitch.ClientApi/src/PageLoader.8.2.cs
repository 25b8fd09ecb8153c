using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
    /// <summary>
    /// Records matching a filter, optionally within a date range
    /// </summary>
    /// <param name="filter">Filter</param>
    /// <param name="cursor">Paging cursor</param>
    /// <param name="fromDate">Start of the date range</param>
    /// <param name="toDate">End of the date range</param>
    /// <param name="maxCount">Maximum number of records, -1 for no limit</param>
    /// <returns>Records</returns>
    public async Task<List<Record>> FetchItemsAsync(string filter, string cursor,
        DateTime fromDate, DateTime toDate, int maxCount)
    {
        var query = new Dictionary<string, string>();
        query.Add(Module.LookupUrl<string>(56933273), filter);
        query.Add(Module.LookupSeparator<string>(-1990405683), cursor);

        // The date range is added only when both ends are set; a default value on either side
        // sends no range at all.
        if (fromDate != default(DateTime) && toDate != default(DateTime))
        {
            query.Add(Module.LookupSeparator<string>(1427437738),
                fromDate.ToString(Module.LookupSeparator<string>(1039162994)));
            query.Add(Module.LookupPrefix<string>(216729472),
                fromDate.ToString(Module.LookupUrl<string>(-944097998)));
        }

        int count;
        // Any negative count asks for the full page of 100, e.g. -5 also gets 100.
        if (maxCount <= -1)
        {
            count = 100;
        }
        else if (maxCount < 90)
        {
            // Asks for ten more than wanted to leave room for trimming, e.g. 25 requests 35; from
            // 90 up the request is capped at 100.
            count = maxCount + 10;
        }
        else
        {
            count = 100;
        }

        query.Add(Module.LookupPrefix<string>(-735320219), count.ToString());

        var url = Module.LookupText<string>(-2063440657) + QueryBuilder.ToQueryString(query);

        List<Record> items;
        // Only -1 means no limit; any other zero or negative count returns an empty list without a
        // request.
        if (maxCount != -1)
        {
            if (maxCount <= 0)
            {
                return new List<Record>();
            }

            items = await GetListAsync<Record>(url, maxCount).ConfigureAwait(false);
            // Trims the padded page back to exactly maxCount records.
            items = items.Take(maxCount).ToList();
        }
        else
        {
            items = await GetListAsync<Record>(url, -1).ConfigureAwait(false);
        }

        // An empty result is always handed back as a new empty list.
        return items.Count > 0 ? items : new List<Record>();
    }

    /// <summary>
    /// Leaderboard page
    /// </summary>
    /// <param name="page">Page</param>
    /// <returns>Leaderboard</returns>
    public async Task<LeaderboardResponse> ReadRecordAsync(int page)
        => await GetLeaderboardAsync(Module.LookupPrefix<string>(-110346878), page).ConfigureAwait(false);

    /// <summary>
    /// Leaderboard page
    /// </summary>
    /// <param name="page">Page</param>
    /// <returns>Leaderboard</returns>
    public async Task<LeaderboardResponse> LoadRecordAsync(int page)
        => await GetLeaderboardAsync(Module.LookupBase<string>(785928508), page).ConfigureAwait(false);

    /// <summary>
    /// Document
    /// </summary>
    /// <returns>Document</returns>
    public async Task<Document> ParseResponseAsync()
    {
        var path = Module.LookupText<string>(195979678);

        return await GetJsonAsync<Document>(path).ConfigureAwait(false);
    }
}
