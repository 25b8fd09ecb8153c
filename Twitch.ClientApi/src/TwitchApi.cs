using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchApi
{
    /// <summary>
    /// Gets the records matching the provided filters.
    /// </summary>
    public async Task<List<RecordItem>> GetRecordsAsync(List<string> filters)
    {
        // Filters are joined with a separator that comes from Module and then have leading '&'
        // characters trimmed, so the query must not start with '&'. An empty filter list gives an
        // empty query, which leaves only the base URL.
        var query = string.Join(Module.o<string>(811088218), filters);
        query = query.TrimStart(new[] {'&'});

        var url = Module.p<string>(1176000863) + query;

        // The -1 is passed through to GetItemsAsync without being interpreted here.
        return await GetItemsAsync<RecordItem>(url, -1).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the list of collected items, empty if none were returned.
    /// </summary>
    public async Task<List<CollectedItem>> GetCollectedItemsAsync()
    {
        var results = new List<CollectedItem>();
        var url = Module.r<string>(39509229);

        var response = await GetAsync<ApiResponse<CollectedItem>>(url).ConfigureAwait(false);

        // The caller always gets a new list that is separate from response.Data.
        if (response.Data.Count > 0)
        {
            results.AddRange(response.Data);
        }

        return results;
    }

    /// <summary>
    /// Gets the list of articles, empty if none were returned.
    /// </summary>
    public async Task<List<Article>> GetArticlesAsync()
    {
        var url = Module.r<string>(-1408221485);

        var response = await GetAsync<ApiResponse<Article>>(url).ConfigureAwait(false);

        if (response.Data.Count <= 0)
        {
            return new List<Article>();
        }

        // This returns response.Data itself rather than a copy.
        return response.Data;
    }

    /// <summary>
    /// Gets the first document returned for the given name.
    /// </summary>
    public async Task<Document2> GetDocumentAsync(string name)
    {
        var url = Module.r<string>(-2083861996) + name + Module.p<string>(-1920392198);

        var response = await GetAsync<ApiResponse2<List<Document2>>>(url).ConfigureAwait(false);

        // Yields null when no document matches.
        return response.Data.FirstOrDefault();
    }
}
