/*
 * Looks up users by login name and channels by search query through QueryTwitchApi or
 * FetchItemsAsync, returning null rather than an empty or ambiguous result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    private async Task<IEnumerable<TwitchUser>> GetUsers(IEnumerable<string> names)
    {
        // Joins every name into repeated login parameters, so names "a" and "b" become "a&login=b"
        // and then the URL users?login=a&login=b.
        var queryString = string.Join("&login=", names).TrimStart('&');

        return await GetUsersFromUrl($"users?login={queryString}").ConfigureAwait(false);
    }

    private async Task<IEnumerable<TwitchUser>> GetUsersFromUrl(string url)
    {
        Log.Debug("Requesting {Url}", url);

        var response = await QueryTwitchApi<ApiResponse3<ApiResult>>(url).ConfigureAwait(false);

        // Callers get null, not an empty sequence, when no user matches.
        return response.Data.Count > 0 ? response.Data : null;
    }

    private async Task<ItemRecord> GetUser(string name)
    {
        var url = $"users?login={name}";
        var response = await QueryTwitchApi<ApiResponse3<ItemRecord>>(url).ConfigureAwait(false);

        // Both zero matches and several matches are logged and yield null.
        if (response.Data.Count != 1)
        {
            Log.Debug("Expected a single result for {Url}", url);
            return null;
        }

        return response.Data[0];
    }

    private async Task<ChannelItem> GetChannelItem(string baseUrl, string query)
    {
        var items = await FetchItemsAsync<ChannelItem>($"search/{baseUrl}?query={query}", -1).ConfigureAwait(false);

        // Returns null unless the search returns exactly one channel.
        return items.Count == 1 ? items[0] : null;
    }
}
