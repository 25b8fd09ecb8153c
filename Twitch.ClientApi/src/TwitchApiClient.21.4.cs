/*
 * Builds Twitch Helix query URLs from logins or user ids and sends them through GetAsync or
 * GetItemAsync. Each method returns the matched data, or null when the response gives no usable
 * match.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<IEnumerable<TwitchUser>> GetUserFromLogin(IEnumerable<string> logins)
    {
        // For logins "a" and "b" the join gives "a&login=b", so the final URL reads
        // "users?login=a&login=b".
        string joinedLogins = string.Join("&login=", logins);
        string onlyIds = joinedLogins.TrimStart(new char[] { '&' });
        string likeThis = "https://api.twitch.tv/helix/users?login=" + onlyIds;

        var result = await GetUsers(likeThis).ConfigureAwait(false);
        return result;
    }

    private async Task<IEnumerable<TwitchUser>> GetUsers(string url)
    {
        var result = await GetAsync<ApiResponse<PageResult>>(url).ConfigureAwait(false);

        // An empty Data list yields null rather than an empty sequence, so callers need a null
        // check.
        if (result.Data.Count > 0)
            return result.Data;

        Log.Debug("Getting UserData for {url}", url);
        return null;
    }

    public async Task<PageItem> GetUserFromLogin(string login)
    {
        string likeThis = "https://api.twitch.tv/helix/users?login=" + login;

        var result = await GetAsync<ApiResponse<PageItem>>(likeThis).ConfigureAwait(false);

        // Only exactly one match returns a user; zero or several results give null.
        if (result.Data.Count == 1)
            return result.Data[0];

        Log.Debug("Getting UserData for {likeThis}", likeThis);
        return null;
    }

    public async Task<ApiItem> GetFollowings(string fromId, string toId)
    {
        string followers = FollowsEndpoint + "?from_id=" + fromId + "&to_id=" + toId;

        var result = await GetItemAsync<ApiItem>(followers, -1).ConfigureAwait(false);

        // As with the single-login lookup, any count other than one returns null.
        if (result.Count == 1)
            return result[0];

        return null;
    }
}
