/*
 * Adds PageLoader methods that concatenate string parts into one request path and pass it to the
 * shared list or single-item fetchers, returning their results, with one method narrowing its list
 * to a single item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<List<ListItem>> FetchEntriesAsync(string area, string secondPart, string group, string fourthPart)
    {
        var url = $"{area}{secondPart}{group}{fourthPart}";
        var v = await GetListAsync<ListItem>(url, -1).ConfigureAwait(false);
        return v;
    }

    public async Task<SingleItem> GetItemAsync()
    {
        var v = await GetSingleAsync("").ConfigureAwait(false);
        return v;
    }

    public async Task<CollectedItem> CollectItemsAsync(string firstPart, string secondPart)
    {
        var url = $"{firstPart}{secondPart}";
        var v = await GetListAsync<CollectedItem>(url, -1).ConfigureAwait(false);
        // Zero or several results both yield null, so a two-item list gives null just like an
        // empty one.
        return v.Count == 1 ? v[0] : null;
    }

    public async Task<List<BatchItem>> CollectBatchAsync(string part)
    {
        var url = $"{part}";
        var v = await GetListAsync<BatchItem>(url, -1).ConfigureAwait(false);
        return v;
    }
}
