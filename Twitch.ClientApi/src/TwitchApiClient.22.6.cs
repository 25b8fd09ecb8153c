/*
 * Looks up Twitch users by id or by login name by appending the value to a request URL and reading
 * the API response's Data list via GetDataAsync. GetFirstAsync returns the first entry or null;
 * GetSingleAsync returns an entry only when exactly one exists.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    /// <summary>
    /// Yields null when the response lists no user for this id.
    /// </summary>
    public async Task<TwitchUser?> GetUserById(string id)
    {
        string requestUrl = Module.s<string>(-1317490158) + id;
        TwitchUser? result = await GetFirstAsync<TwitchUser>(requestUrl).ConfigureAwait(false);
        return result;
    }

    public async Task<TwitchUser?> GetUser(string username)
    {
        string requestUrl = Module.s<string>(1950266014) + username;
        TwitchUser? result = await GetFirstAsync<TwitchUser>(requestUrl).ConfigureAwait(false);
        return result;
    }

    private async Task<CachedPage?> GetFirstAsync<CachedPage>(string requestUrl) where CachedPage : class
    {
        Log.Debug(Module.s<string>(576726433), requestUrl);
        ApiResponse<CachedPage> result = await GetDataAsync<ApiResponse<CachedPage>>(requestUrl).ConfigureAwait(false);
        // An empty Data list gives null rather than an indexing exception; any entries after the
        // first are ignored.
        if (result.Data.Count > 0)
        {
            return result.Data[0];
        }
        return null;
    }

    private async Task<PageSnapshot?> GetSingleAsync<PageSnapshot>(string key) where PageSnapshot : class
    {
        string resolvedKey = Module.p<string>(71941108) + key;
        ApiResponse<PageSnapshot> result = await GetDataAsync<ApiResponse<PageSnapshot>>(resolvedKey).ConfigureAwait(false);
        // Zero and several entries both give null and are logged at debug level with the resolved
        // key, so callers can't tell them apart.
        if (result.Data.Count != 1)
        {
            Log.Debug(Module.p<string>(-284485129), resolvedKey);
            return null;
        }
        return result.Data[0];
    }
}
