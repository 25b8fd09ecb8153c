/*
 * Fetches single pages, single page items and page lists as JSON, building each request URL from a
 * looked-up string plus caller values. The single-result methods return null unless exactly one
 * match comes back. The list methods return null when nothing comes back, and the segment overload
 * joins its segments into one query before handing it to the batch fetch.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<Page2> GetPageAsync(string key)
    {
        var baseReq = Module.LookupUrl<string>(-1166838562) + key;
        var response = await GetJsonAsync<ApiResponse<Page2>>(baseReq).ConfigureAwait(false);

        // Zero or several matches both count as a miss: the URL is logged at debug level and null
        // is returned, so callers must check for null.
        if (response.Data.Count != 1)
        {
            Log.Debug(Module.LookupUrl<string>(-1436751561), baseReq);
            return null;
        }

        return response.Data[0];
    }

    public async Task<PageItem2> GetPageItemAsync(string prefix, string suffix)
    {
        var baseReq = Module.LookupText<string>(-1239730816) + prefix + Module.LookupBase<string>(720425804) + suffix;
        var items = await FetchListAsync<PageItem2>(baseReq, -1).ConfigureAwait(false);

        // Same exactly-one rule as GetPageAsync, but a miss is not logged.
        return items.Count == 1 ? items[0] : null;
    }

    public async Task<IEnumerable<BatchResponse>> GetPageListAsync(string baseReq)
    {
        var response = await GetJsonAsync<ApiResponse<Article>>(baseReq).ConfigureAwait(false);

        if (response.Data.Count <= 0)
        {
            Log.Debug(Module.LookupPrefix<string>(-451218615), baseReq);
            return null;
        }

        return response.Data;
    }

    public async Task<IEnumerable<BatchResponse>> GetPageListAsync(IEnumerable<string> segments)
    {
        // Every leading '&' is stripped, so a first segment "&a=1" starts the query as "a=1".
        var query = string.Join(Module.LookupText<string>(-173901322), segments).TrimStart(new char[] { '&' });
        var baseReq = Module.LookupPrefix<string>(158370754) + query;

        return await FetchBatchAsync(baseReq).ConfigureAwait(false);
    }
}
