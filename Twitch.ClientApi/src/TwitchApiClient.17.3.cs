/*
 * Builds request URLs by joining a prefix from Module's accessors with caller input, then awaits
 * the client's fetch helpers without capturing the calling context. GetGameByName wraps one name
 * in a list and uses a batch lookup to fetch it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<ApiResponse> GetChannelResult(string channelId)
    {
        var response = await this.GetApiResponseAsync(Module.r<string>(1687903370) + channelId).ConfigureAwait(false);
        return response;
    }

    public async Task<ApiResponse> FetchRaw(string relativePath)
    {
        var url = Module.q<string>(-1278063795) + relativePath;
        var response = await this.GetApiResponseAsync(url).ConfigureAwait(false);
        return response;
    }

    public async Task<GameInfo> GetGameByName(string gameName)
    {
        var names = new List<string>()
        {
            gameName
        };

        var games = await this.GetGamesByNamesAsync(names).ConfigureAwait(false);

        // A null list and an empty list both yield null, so callers see the same result for
        // either.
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

    public async Task<List<GameInfo>> GetGames(List<string> gameNames)
    {
        // TrimStart removes any '&' characters at the start of the joined string. An empty
        // gameNames list gives an empty query, so only the prefix is requested.
        var query = string.Join(Module.r<string>(-131119949), gameNames).TrimStart('&');
        var path = Module.p<string>(397949588) + query;
        return await this.GetDataListAsync<GameInfo>(path, -1).ConfigureAwait(false);
    }
}
