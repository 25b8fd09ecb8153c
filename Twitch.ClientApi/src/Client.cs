/*
 * Builds request URLs by joining caller-supplied parts with literal segments, and fetches every
 * page of results through the shared GetPagedAsync helper. Each method then either returns the
 * whole list or reduces it to a single entry. All four pass -1 as the helper's second argument and
 * resume without the captured context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class Client
{
    public async Task<ItemSummary> GetByIdAsync(string prefix, string suffix)
    {
        string url = "" + prefix + "" + suffix;

        List<ItemSummary> items = await GetPagedAsync<ItemSummary>(url, -1).ConfigureAwait(false);

        // When several results come back, the first one is returned; an empty list gives null.
        return items.Count > 0 ? items[0] : null;
    }

    public async Task<List<ItemSummary>> ListByProjectAsync(string key)
    {
        string url = "" + key + "";

        List<ItemSummary> items = await GetPagedAsync<ItemSummary>(url, -1).ConfigureAwait(false);

        return items;
    }

    public async Task<ResultEntry> FindFirstMatchAsync(string part1, string part2, string part3)
    {
        string url = string.Concat(new[] { "", part1, "", part2, "", part3 });

        List<ResultEntry> entries = await GetPagedAsync<ResultEntry>(url, -1).ConfigureAwait(false);

        // Unlike GetByIdAsync, more than one match also gives null, so a result is returned only
        // when exactly one entry matches.
        if (entries.Count == 1)
        {
            return entries[0];
        }

        return null;
    }

    public async Task<List<ResultEntry>> FindItemsWithFilterAsync(string segment1, string segment2, string segment3, string segment4)
    {
        string url = string.Concat(new[] { "", segment1, "", segment2, "", segment3, "", segment4, "" });

        List<ResultEntry> entries = await GetPagedAsync<ResultEntry>(url, -1).ConfigureAwait(false);

        return entries;
    }
}
