/*
 * Builds query paths from the caller's strings, fetches them through GetData or GetList, and
 * reduces each reply to a list, a single record or the raw result. The methods share no state; in
 * two of them an empty or ambiguous reply becomes null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Common.Logger;
using Common.HttpClient;

public partial class ApiClient
{
    public async Task<List<CacheItem>> CollectItemsAsync(string key)
    {
        var items = new List<CacheItem>();
        // The key is inserted into the query string unescaped.
        string path = $"/streams?user_login={key}";
        DataResponse<CacheItem> response = await GetData<DataResponse<CacheItem>>(path).ConfigureAwait(false);
        items.AddRange(response.Data);
        // An empty Data list yields null, not an empty list, so callers must check for null.
        bool flag = response.Data.Count <= 0;
        if (flag)
        {
            return null;
        }

        return items;
    }

    public async Task<ResultData> LoadResultAsync(string firstPart, string secondPart)
    {
        // The path is built from two strings returned by Module.r, with the two parts placed after
        // each one.
        string uri = Module.r<string>(-1359014007) + firstPart + Module.r<string>(-979396748) + secondPart;
        return await GetData<ResultData>(uri).ConfigureAwait(false);
    }

    public async Task<PageItem> LoadRecordAsync(string firstPart, string secondPart)
    {
        string uri = $"/users?id={firstPart}&login={secondPart}";
        List<PageItem> test = (await GetList<PageItem>(uri, -1).ConfigureAwait(false));
        bool flag = test != null;
        PageItem u;
        // Only exactly one match returns a record; zero matches, several matches or a null list
        // all give null.
        if (flag && test.Count == 1)
        {
            List<PageItem> data = test;
            u = data[0];
        }
        else
        {
            u = null;
        }
        return u;
    }
}
