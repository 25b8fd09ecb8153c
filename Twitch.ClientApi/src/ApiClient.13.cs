/*
 * Two overloads build a request URL from encoded string pieces and fetch a list through GetList.
 * The first appends the name to a fixed path and maps each PageItem through SelectorCache's
 * GetTagId; the second fills a query dictionary, formats it and fetches FetchResult items,
 * optionally trimmed to pageSize.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<List<string>> GetLiveFollows(string name)
    {
        var url = Module.q<string>(1883014348) + name + Module.o<string>(-2008768153);
        var items = (await GetList<PageItem>(url, -1).ConfigureAwait(false));

        return items.Select(SelectorCache.Instance.GetTagId).ToList();
    }

    public async Task<List<FetchResult>> GetLiveFollows(
        string regionName,
        DateTime fromDate,
        DateTime toDate,
        int pageSize = -1)
    {
        var query = new Dictionary<string, string>();

        query.Add(Module.r<string>(903839794), regionName);

        // Both dates must be non-default; if either is default, neither bound is sent.
        if (fromDate != default(DateTime) && toDate != default(DateTime))
        {
            query.Add(Module.q<string>(-1856122957), fromDate.ToString(Module.q<string>(1234067735), DateTimeFormatInfo.InvariantInfo));
            query.Add(Module.o<string>(1713700318), toDate.ToString(Module.r<string>(-5321965), DateTimeFormatInfo.InvariantInfo));
        }

        if (pageSize > -1)
        {
            int limit;

            // Requests ten more than pageSize, capped at 100: pageSize 20 gives 30, pageSize 95
            // gives 100.
            if (pageSize >= 90)
            {
                limit = 100;
            }
            else
            {
                limit = pageSize + 10;
            }

            query.Add(Module.o<string>(1018348015), limit.ToString());
        }

        var url = Module.s<string>(-1596843007) + QueryStringFormatter.Format(query);
        List<FetchResult> results;

        if (pageSize != -1)
        {
            // Zero, or any negative other than -1, returns an empty list without fetching.
            if (pageSize <= 0)
            {
                return new List<FetchResult>();
            }

            results = (await GetList<FetchResult>(url, pageSize).ConfigureAwait(false));
            // Trims the extra requested items back to exactly pageSize.
            results = results.Take(pageSize).ToList();
        }
        else
        {
            results = (await GetList<FetchResult>(url, -1).ConfigureAwait(false));
        }

        if (results.Count > 0)
        {
            return results;
        }

        return new List<FetchResult>();
    }
}
