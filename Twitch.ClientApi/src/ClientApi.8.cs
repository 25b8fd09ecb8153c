/*
 * Collects every page of a paged GET by rebuilding the request URL with each returned page token,
 * and builds URLs for POST requests returning page objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Serilog;

public partial class ClientApi
{
    #region Private Methods

    /// <summary>
    /// A minimumCount below 1 fetches until pages run out; otherwise paging stops once the total
    /// reaches it, and the last page may overshoot, e.g. pages of 20 with minimumCount 50 stop at
    /// 60.
    /// </summary>
    private async Task<List<T>> GetAllPages<T>(string key, int minimumCount)
    {
        var results = new List<T>();
        var cursor = key ?? "";
        var pageToken = string.Empty;

        try
        {
            while (true)
            {
                var result = await Get<ApiResponse2<List<T>>>(cursor);
                var hasMore = false;

                if (result.Pagination != null
                    && result.Pagination.TryGetValue(Module.r<string>(-2035566769), out pageToken))
                {
                    // The cursor is rebuilt from the original key each time, so only the newest
                    // token is sent.
                    cursor = key + Module.p<string>(-641913014) + pageToken;
                    // An empty page ends paging even when a token is returned.
                    hasMore = result.Data != null && result.Data.Count != 0;
                }

                if (result.Data != null)
                {
                    results.AddRange(result.Data);
                }
                else
                {
                    Log.Debug(Module.p<string>(-242388269) + cursor);
                }

                if (minimumCount >= 1 && results.Count >= minimumCount)
                {
                    hasMore = false;
                }

                if (!string.IsNullOrEmpty(pageToken) && hasMore)
                {
                    continue;
                }
                break;
            }
        }
        catch (HttpFailure e) when (e.StatusCode == HttpStatusCode.InternalServerError)
        {
            return results;
        }

        return results;
    }

    private async Task<Page2> PostPubSubMessage(string host, string path)
    {
        var url = Module.s<string>(-627432992) + host + Module.r<string>(1680068946) + path;
        var response = await Post<Page2>(url, -1).ConfigureAwait(false);

        // Only the first posted item is returned, or null when the list is empty.
        return response.FirstOrDefault();
    }

    private async Task<List<Page2>> PostPubSubMessage(string segment)
    {
        var url = Module.q<string>(-1268555850) + segment + Module.s<string>(-1588841669);

        return await Post<Page2>(url, -1).ConfigureAwait(false);
    }

    #endregion
}
