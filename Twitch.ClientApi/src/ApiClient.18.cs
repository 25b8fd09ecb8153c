/*
 * Fetches lists from a paged HTTP API and shapes them into results. GetList calls GetData page by
 * page, adds each page's Data, and builds the next request from the base URL plus a token read
 * from Pagination. GetVips and GetChannelUser build their URLs and call GetList with no minimum
 * count. GetVips maps each summary to a Viewer with the Vip role, and GetChannelUser keeps only
 * the first result.
 */
using LmD3EPBRiu6thlfxfObj;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class ApiClient
{
    public async Task<IEnumerable<Viewer>> GetVips(string Key)
    {
        var url = Module.o<string>(1800142875) + Key + Module.q<string>(-1559297663);
        var summaries = await this.GetList<UserSummary>(url, -1).ConfigureAwait(false);
        var viewers = new List<Viewer>();
        foreach (var summary in summaries)
        {
            var viewer = new Viewer();
            viewer.SetId(summary.Id);
            viewer.SetLogin(summary.Login);
            viewer.SetDisplayName(summary.Display);
            viewer.SetRole(ViewerRole.Vip);
            viewers.Add(viewer);
        }
        return viewers;
    }

    public async Task<List<T>> GetList<T>(string baseUrl, int minimumCount)
    {
        var items = new List<T>();
        var nextCursor = string.Empty;
        var requestUrl = baseUrl ?? "";
        bool hasMore;
        do
        {
            PagedResponse<List<T>> response;
            try
            {
                response = await this.GetData<PagedResponse<List<T>>>(requestUrl);
            }
            catch (HttpApiException ex) when (ex.GetStatusCode() == HttpStatusCode.InternalServerError)
            {
                // A 500 response ends paging and returns the pages already collected, so callers
                // may get a partial list without an exception.
                return items;
            }

            if (response.Pagination == null)
            {
                hasMore = false;
            }
            else if (response.Pagination.TryGetValue(Module.o<string>(-1536785810), out nextCursor))
            {
                requestUrl = baseUrl + Module.q<string>(490700506) + nextCursor;
                // A token alone does not keep paging going: a null or empty page stops the loop.
                hasMore = response.Data != null && response.Data.Count != 0;
            }
            else
            {
                hasMore = false;
            }

            if (response.Data != null)
            {
                items.AddRange(response.Data);
            }
            else
            {
                Log.Debug(Module.r<string>(2142292969) + requestUrl);
            }

            // A minimumCount below 1 means no limit. A whole page is added before this check, so
            // 100-item pages with a minimum of 150 return 200 items.
            if (minimumCount >= 1 && items.Count >= minimumCount)
            {
                hasMore = false;
            }
        }
        while (!string.IsNullOrEmpty(nextCursor) & hasMore);
        return items;
    }

    public async Task<ChatChoice> GetChannelUser(string channelId, string pageToken)
    {
        var url = Module.r<string>(391245623) + channelId + Module.o<string>(-1428006257) + pageToken;
        var results = await this.GetList<ChatChoice>(url, -1).ConfigureAwait(false);
        if (results.Count > 0)
        {
            return results[0];
        }
        // An empty list yields null rather than an exception.
        return null;
    }
}
