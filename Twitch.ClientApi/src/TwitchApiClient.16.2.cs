/*
 * Builds request strings for the Twitch API, passes them to SendRequest, GetAllPages or
 * MakeRequest, and returns the results. It covers plain endpoint or path fetches, game lookups
 * (the single-name form wraps the list form) and the global badge list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<ApiResult> FetchEndpoint(string endpoint)
    {
        var url = "" + endpoint;

        return await SendRequest(url).ConfigureAwait(false);
    }

    public async Task<ApiResult> FetchItemFallback(string path)
    {
        var url = "" + path;

        return await SendRequest(url).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the Game information for the given game name.
    /// </summary>
    /// <param name="gameName">Game Name.</param>
    /// <returns>Object containing game information.</returns>
    public async Task<GameInfo> GetGameInfo(string gameName)
    {
        var  gameNames     = new List<string> { gameName };
        var  result        = await GetGamesInfo(gameNames).ConfigureAwait(false);

        // Yields null when the batch call returns null or no games, otherwise only the first
        // entry.
        return result == null || result.Count == 0 ? null : result[0];
    }

    public async Task<List<GameInfo>> GetGamesInfo(List<string> gameNames)
    {
        // Names are joined with single spaces, so ["a","b"] becomes "a b".
        var games = string.Join(" ", gameNames);
        // Leading '&' characters are stripped before "{ " is prefixed.
        var trim  = games.TrimStart('&');
        var tosend = "{ " + trim;

        var result = await GetAllPages<GameInfo>(tosend, -1).ConfigureAwait(false);

        return result;
    }

    public async Task<List<TwitchApiBadge>> GetGlobalBadges()
    {
        var badgesBase = "{badges{imageURL(size:DOUBLE),setID,version}}";

        var     result = await MakeRequest<DataResponse<TwitchApiBadge>>(badgesBase).ConfigureAwait(false);
        var res    = new List<TwitchApiBadge>();

        // Items are copied into a new list, so an empty response still yields an empty list.
        if (result.data.Count > 0) { res.AddRange(result.data); }

        return res;
    }
}
