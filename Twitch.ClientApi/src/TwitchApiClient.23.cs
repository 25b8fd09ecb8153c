/*
 * Private helpers on the Twitch API client that fetch games, channel lists, a single API result
 * and a single user by login or by id. Each one hands its path or query to a shared request helper
 * on the class and awaits it without resuming on the captured context. The single-item lookups
 * return only the first element of the response's Data list, or null when it is empty, so callers
 * must handle null.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    private async Task<List<GameInfo>> GetGamesTask()
    {
        var gamesJson = await FetchItemsAsync<GameInfo>("<games-path>", -1).ConfigureAwait(false);

        return gamesJson;
    }

    private async Task<List<ChannelEntry2>> GetChannelListAsync(string category, string filter, string sort)
    {
        var response = await FetchChannelsAsync(category, filter, sort, "<channel-list-path>").ConfigureAwait(false);

        return response;
    }

    private async Task<ApiResult> GetFirstApiResultAsync(string fullUrl)
    {
        // Logs the URL before the request, so it is recorded even if the request throws.
        Log.Debug("TwitchClient ApiResponse url: {FullUrl}", fullUrl);

        var apiResult = await GetApiResponseAsync<ApiResponse3<ApiResult>>(fullUrl).ConfigureAwait(false);

        // Any results after the first are ignored.
        if (apiResult.Data.Count > 0)
            return apiResult.Data[0];

        return null;
    }

    private async Task<TwitchUser> GetTwitchUserAsync(string userName)
    {
        // The login name is appended to the query exactly as passed.
        var fullUrl = string.Concat("/users?login=", userName);

        var apiResult = await GetApiResponseAsync<ApiResponse3<TwitchUser>>(fullUrl).ConfigureAwait(false);
        var result = apiResult.Data.Count > 0 ? apiResult.Data[0] : null;

        return result;
    }

    private async Task<TwitchUser> GetTwitchUserByIdAsync(string id)
    {
        // Same as GetTwitchUserAsync but looks the user up by id instead of login name.
        var fullUrl = string.Concat("/users?id=", id);

        var apiResult = await GetApiResponseAsync<ApiResponse3<TwitchUser>>(fullUrl).ConfigureAwait(false);
        var result = apiResult.Data.Count > 0 ? apiResult.Data[0] : null;

        return result;
    }
}
