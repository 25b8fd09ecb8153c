using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    /// <summary>
    /// Asynchronously gets the list of top games, according to the Twitch API.
    /// </summary>
    /// <returns>The list of GameInfos.</returns>
    public async Task<List<GameInfo>> GetTopGamesAsync()
    {
        var getUrl = "/kraken/games/top";
        // ConfigureAwait(false) resumes without the captured context, so a caller that blocks on
        // this task from a UI or request thread does not deadlock.
        return await GetApiResponse<GameInfo>(getUrl, -1).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously searches for entries matching the given term and language, starting at the given cursor.
    /// </summary>
    /// <param name="searchTerm">The term to search for.</param>
    /// <param name="language">The language to filter by.</param>
    /// <param name="cursor">The paging cursor.</param>
    /// <returns>The list of found records.</returns>
    public async Task<List<PageRecord>> GetFilteredGamesAsync(string searchTerm, string language, string cursor)
    {
        return await FetchFilteredPagesAsync(searchTerm, language, cursor, "").ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously gets the first account returned for the given request.
    /// </summary>
    /// <param name="name">The request to send.</param>
    /// <returns>The first account, or null if none was returned.</returns>
    private async Task<ApiPayload> FetchAccountAsync(string name)
    {
        // Every account request is logged at debug level, with the request text as the structured
        // Name property.
        Log.Debug("{Name}", name);
        var response = await GetJsonAsync<ApiResponse<ApiPayload>>(name).ConfigureAwait(false);
        ApiPayload result = null;
        // Only the first entry is kept and any further matches are dropped. An empty Data list
        // leaves the result null.
        if (response.Data.Count > 0)
        {
            result = response.Data[0];
        }
        return result;
    }

    /// <summary>
    /// Asynchronously gets a user by login name.
    /// </summary>
    /// <param name="login">The user's login name.</param>
    /// <returns>The found user.</returns>
    public async Task<TwitchUser> GetUserByNameAsync(string login)
    {
        var getUrl = "" + login;
        return await RequestUserAsync(getUrl).ConfigureAwait(false);
    }

    /// <summary>
    /// Asynchronously gets a user by id.
    /// </summary>
    /// <param name="login">The user's id.</param>
    /// <returns>The found user.</returns>
    public async Task<TwitchUser> GetUserByIdAsync(string login)
    {
        var getUrl = "" + login;
        return await RequestUserAsync(getUrl).ConfigureAwait(false);
    }
}
