using System;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Serilog;
using Twitch.Common.Enums;

public partial class TwitchApiClient
{
    /// <summary>
    /// https://dev.twitch.tv/docs/v5/reference/users/#get-user-by-id
    /// </summary>
    /// <param name="user_id">User ID to lookup. </param>
    /// <returns>UserInfo object of username containing Twitch info.</returns>
    public async Task<TwitchUser> GetUserInfoByIDAsync(string user_id)
    {
        // The id becomes a path segment, unlike the login lookup, which uses a query parameter.
        string request = "/users/" + user_id;
        return await GetUserResultAsync(request).ConfigureAwait(false);
    }
}
