/*
 * Each method builds a request path by appending caller input to a prefix taken from Module and
 * hands it to a shared fetch helper; GetGameInfoAsync reuses GetGamesAsync for one name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<ApiResult> LookupByNameAsync(string name)
    {
        string path = Module.s<string>(-1161017958) + name;
        return await GetApiResultAsync(path).ConfigureAwait(false);
    }

    public async Task<ApiResult> LookupByTextAsync(string name)
    {
        string path = Module.r<string>(-1241158288) + name;
        return await GetApiResultAsync(path).ConfigureAwait(false);
    }

    public async Task<GameInfo> GetGameInfoAsync(string gameName)
    {
        // A null list and an empty list both end in a null return, so callers only need to check
        // for null.
        List<GameInfo> games = await GetGamesAsync(new List<string> { gameName }).ConfigureAwait(false);
        if (games == null)
        {
            return null;
        }
        if (games.Count == 0)
        {
            return null;
        }
        return games[0];
    }

    public async Task<List<GameInfo>> GetGamesAsync(List<string> gameNames)
    {
        // Names are joined with the separator from Module.q, and then any leading '&' characters
        // are stripped from the joined string.
        string query = string.Join(Module.q<string>(-1640329971), gameNames).TrimStart('&');
        string path = Module.o<string>(1047430548) + query;
        return await FetchItemsAsync<GameInfo>(path, -1).ConfigureAwait(false);
    }
}
