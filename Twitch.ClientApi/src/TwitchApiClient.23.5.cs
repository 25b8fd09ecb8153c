/*
 * Turns endpoint requests into item and user lookups. The name-list overload builds a query string
 * and hands it to the string overload, which fetches that endpoint and returns its data, or null
 * when the data is empty. The user overload passes its argument to LoadUsers and returns that
 * result, or null.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    internal async Task<ApiItem> GetItem(string FirstPart, string SecondPart)
    {
        var endpoint = "" + FirstPart + "" + SecondPart;

        var items = await GetListFromEndpoint<ApiItem>(endpoint, -1).ConfigureAwait(false);

        // Anything but exactly one item, such as zero or two, gives null rather than a first
        // match.
        return items.Count == 1 ? items[0] : null;
    }


    public async Task<IEnumerable<TwitchUser>> GetUsers(string login)
    {
        var response = await GetTwitchValuesDataFromEndpoint<ApiResponse<ResultRecord>>(login).ConfigureAwait(false);

        // An empty Data list is logged at debug level and turned into null, so callers must check
        // for null, not emptiness.
        if (response.Data.Count > 0)
        {
            return response.Data;
        }

        Log.Debug("users: {0}", login);
        return null;
    }


    public async Task<IEnumerable<TwitchUser>> GetUsers(IEnumerable<string> names)
    {
        var logins = string.Join("&", names.Select(n => "login=" + n));
        // Drops any leading separators; an empty sequence still gives
        // "users?".
        logins = logins.TrimStart('&');

        var endpoint = $"users?{logins}";

        // Resolves to the string overload, which treats its argument as the endpoint, e.g.
        // ["a","b"] requests "users?login=a&login=b".
        var users = await GetUsers(endpoint).ConfigureAwait(false);

        return users;
    }


    public async Task<List<TwitchUser>> GetUsers(TwitchUser user)
    {
        var users = await LoadUsers(user).ConfigureAwait(false);

        // A null from LoadUsers is logged and passed on as null.
        if (users != null)
        {
            Log.Debug("user {0}", user.Name, users.Count);
            return users;
        }

        Log.Debug("" + user.Name + "");
        return null;
    }
}
