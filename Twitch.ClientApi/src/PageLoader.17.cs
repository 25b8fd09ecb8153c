/*
 * Builds request strings from Module lookups plus caller input, passes them to other PageLoader
 * members, and shapes what comes back: a de-duplicated projection, an empty list in place of a
 * missing one, or the items as received. The methods share no state here and need no call order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<List<string>> LoadDistinctNamesAsync(IEnumerable<int> ids, string path)
    {
        // Only leading '&' characters of the joined string are trimmed; an empty ids sequence
        // gives an empty query.
        var query = string.Join(Module.q<string>(-1447881593), ids).TrimStart('&');
        var url = Module.p<string>(669213849) + path + Module.q<string>(1963395918) + query;

        var items = await this._EnLI3LbMYQ8RvZU0lCcw5eOzbDk<ListItem2>(url, -1).ConfigureAwait(false);

        // Distinct keeps each projected value once, at its first position, so repeated names
        // collapse.
        return items.Select(DelegateCache.dl._EIYVcBY383cZkEgvFOiPIObBgOk).Distinct().ToList();
    }

    public async Task<List<ItemRecord>> LoadPageItemsAsync(string key)
    {
        var url = Module.s<string>(1760224992) + key;

        var response = await this._4Q0BCboboDjZWKOqUrJibmqhcIh<ApiResponse3<ItemRecord>>(url).ConfigureAwait(false);

        // A null list and an empty list both fall through to a new empty list, so callers get a
        // non-null list either way.
        if (response._1wW7HhmavuxzLVYAoCjFwkIhNeK != null && response._1wW7HhmavuxzLVYAoCjFwkIhNeK.Count > 0)
        {
            return response._1wW7HhmavuxzLVYAoCjFwkIhNeK;
        }

        return new List<ItemRecord>();
    }

    public async Task<List<_fSVoIFN5iwa6clginECRFjxtXTG>> FetchItemsAsync()
    {
        var path = Module.p<string>(1681052185);

        var items = await this._EnLI3LbMYQ8RvZU0lCcw5eOzbDk<_fSVoIFN5iwa6clginECRFjxtXTG>(path, -1).ConfigureAwait(false);

        return items;
    }

    public async Task<List<ListItem>> LoadListItemsAsync(string region, string category, string filter)
    {
        var items = await this._leDskYato6yyM64MNxfOFsSrcxf(region, category, filter, Module.r<string>(-1572483205)).ConfigureAwait(false);

        return items;
    }
}
