/*
 * Both lookups join an encoded prefix with the id or key, fetch JSON through the class's shared
 * request helpers, and reduce the reply to one record or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;


public partial class ApiClient
{
    public async Task<ItemRecord> FetchItemRecordAsync(string id)
    {
        string url = Module.q<string>(-1152273214) + id;
        List<ItemRecord> items = await GetListAsync<ItemRecord>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
        // A null list and an empty list both give null.
        ItemRecord item = ((items != null) ? items.FirstOrDefault() : null);
        return item;
    }

    public async Task<QueryResult> FetchQueryResultAsync(string key)
    {
        string url = Module.o<string>(940980174) + key + Module.q<string>(1133191082) + key;
        Envelope<QueryResult> envelope = await GetJsonAsync<Envelope<QueryResult>>(url).ConfigureAwait(continueOnCapturedContext: false);
        // Zero or several matches are handled alike: a warning naming the key is logged and null
        // is returned.
        if (envelope.Data.Count == 1)
        {
            return envelope.Data.First();
        }
        Log.Warning(Module.r<string>(1538933963) + key);
        return null;
    }
}
