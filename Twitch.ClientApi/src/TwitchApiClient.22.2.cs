/*
 * Private lookup helpers that build relative request paths, fetch them through the class's Get or
 * GetAll, and reduce the response to a single item or a user list, returning null when the result
 * count doesn't fit. GetUsersFromNames feeds GetUsersFromName, which sends its argument unchanged
 * as the request path.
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
    private async Task<ItemDto> GetItem(string path)
    {
        var url = $"users?login={path}";
        var data = await Get<TwitchResponse<ItemDto>>(url).ConfigureAwait(false);

        // Zero matches and several matches both yield null; only an exact single match is
        // returned.
        if (data.Data.Count != 1)
        {
            Log.Debug("{TwitchResponse}", url);
            return null;
        }

        return data.Data[0];
    }

    private async Task<ApiItem> GetFirstItem(string endpoint, string parameter)
    {
        var url = "PREFIX_PLACEHOLDER" + endpoint + "SEPARATOR_PLACEHOLDER" + parameter;
        var items = await GetAll<ApiItem>(url, -1).ConfigureAwait(false);

        if (items.Count == 1)
        {
            return items[0];
        }

        return null;
    }

    private async Task<IEnumerable<TwitchUser>> GetUsersFromName(string name)
    {
        Log.Debug("{TwitchResponse}", name);
        var data = await Get<TwitchResponse<ApiResult>>(name).ConfigureAwait(false);

        // An empty Data list gives null rather than an empty sequence, so callers must check for
        // null.
        if (data.Data.Count > 0)
        {
            return data.Data;
        }

        return null;
    }

    private async Task<IEnumerable<TwitchUser>> GetUsersFromNames(IEnumerable<string> names)
    {
        // Joins the names with & and strips leading ampersands, so ["a","b"] gives
        // users?login=a&b.
        var logins = string.Join("&", names).TrimStart('&');
        return await GetUsersFromName("users?login=" + logins).ConfigureAwait(false);
    }
}
