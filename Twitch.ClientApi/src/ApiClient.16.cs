/*
 * Wraps read requests as async helpers that build a relative path, pass it to the shared GetData
 * or GetList calls, and unpack the returned Data list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<List<Chatter>> GetUsersFromIds(List<string> ids)
    {
        // Each id becomes its own id=value pair joined by &, so ["1","2"] gives id=1&id=2.
        var query = string.Join("&", ids.Select(id => $"id={id}")).TrimStart('&');
        return await GetList<Chatter>("users?" + query, -1).ConfigureAwait(false);
    }

    public async Task<List<CacheItem>> GetCacheItems()
    {
        var items = new List<CacheItem>();
        var result = await GetData<DataResponse<CacheItem>>("cache").ConfigureAwait(false);
        // Data must be non-null here because Count is read directly, unlike the panels method,
        // which falls back on null.
        if (result.Data.Count > 0)
        {
            items.AddRange(result.Data);
        }
        return items;
    }

    public async Task<List<Record2>> GetUserTeams()
    {
        var result = await GetData<DataResponse<Record2>>("users/teams").ConfigureAwait(false);
        return result.Data.Count > 0 ? result.Data : new List<Record2>();
    }

    public async Task<List<ItemSummary>> GetPanelsForChannel(string channel, string secondPart, string thirdPart)
    {
        // The three arguments fill consecutive path segments in the given order.
        var result = await GetData<DataResponse<ItemSummary>>("users/" + channel + "/panels/" + secondPart + "/" + thirdPart).ConfigureAwait(false);
        return result.Data ?? new List<ItemSummary>();
    }
}
