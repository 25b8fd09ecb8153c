/*
 * Fetches games, stream search results, generic responses and users from the Twitch API through
 * helpers shared across the partial class. Single-result lookups call GetJsonAsync, unwrap the
 * Data list of a DataResponse and return its first element, or null when that list is empty. List
 * lookups hand off to the paging and query helpers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<List<GameInfo>> GetGames()
    {
        string url = "";
        List<GameInfo> games = await GetAllPagesAsync<GameInfo>(url, -1).ConfigureAwait(false);
        return games;
    }

    public async Task<List<ApiItem>> SearchStreams(string queryText, string filterText, string sortKey)
    {
        return await QueryItemsAsync(queryText, filterText, sortKey, "").ConfigureAwait(false);
    }

    public async Task<ApiResponse> GetFirstResult(string url)
    {
        Log.Debug("Getting data for {url}", url);
        DataResponse<ApiResponse> response =
            await GetJsonAsync<DataResponse<ApiResponse>>(url).ConfigureAwait(false);
        // An empty Data list gives null instead of throwing, so callers must check the result for
        // null.
        if (response.Data.Count > 0)
        {
            return response.Data[0];
        }

        return null;
    }

    public async Task<TwitchUser> getUser(string username)
    {
        string url = $"https://api.twitch.tv/helix/users?login={username}";
        // The lookup goes through GetFirstUser, so a login with no match returns null.
        return await GetFirstUser(url).ConfigureAwait(false);
    }

    public async Task<TwitchUser> GetUserByName(string userName)
    {
        string url = "" + userName;
        return await GetFirstUser(url).ConfigureAwait(false);
    }

    /// <summary>
    /// Keeps the same first-element-or-null rule as GetFirstResult, but deserializes the Data list
    /// as TwitchUser.
    /// </summary>
    private async Task<TwitchUser> GetFirstUser(string url)
    {
        Log.Debug("Getting data for {url}", url);
        DataResponse<TwitchUser> response =
            await GetJsonAsync<DataResponse<TwitchUser>>(url).ConfigureAwait(false);
        if (response.Data.Count > 0)
        {
            return response.Data[0];
        }

        return null;
    }
}
