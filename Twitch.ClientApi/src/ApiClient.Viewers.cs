/*
 * Builds request URLs from caller strings and fetches viewer or page data through the class's
 * shared GET helpers.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<IEnumerable<Viewer>> GetViewersAsync(IEnumerable<string> parts)
    {
        // Leading '&' characters are trimmed from the joined list, so the appended query value
        // never starts with one.
        var logins = string.Join(Module.o<string>(1714021835), parts).TrimStart(new[] { '&' });
        var url = Module.p<string>(32774839) + logins;

        return await FetchViewersAsync(url).ConfigureAwait(false);
    }

    public async Task<PageDocument> GetPageDocumentAsync(string name)
    {
        var qs =
            Module.s<string>(315676632) +
            name +
            Module.q<string>(967509145);

        var users = await GetAsync<PageDocument>(qs).ConfigureAwait(false);

        return users;
    }

    public async Task<IEnumerable<Viewer>> FindViewersAsync(string key)
    {
        var channels = await GetAsync<Envelope<Page>>(key).ConfigureAwait(false);

        // An empty Data list is logged with its key and returned as null, so callers must check
        // for null.
        if(channels.Data.Count == 0)
        {
            Serilog.Log.Debug(Module.s<string>(-1387102169), key);
            return null;
        }

        return channels.Data;
    }
}
