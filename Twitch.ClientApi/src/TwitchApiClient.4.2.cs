using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    #region Users
    /// <summary>
    /// https://dev.twitch.tv/docs/v5/reference/users/#get-user-by-name
    /// </summary>
    /// <param name="username">Username string to lookup!</param>
    /// <returns>UserInfo object of username containing Twitch info!</returns>
    public async Task<TwitchUser> GetUserInfoByUsernameAsync(string username)
    {
        // The username is appended as-is with no URL encoding, so callers pass a plain login name.
        string request = "/users?login=" + username;
        return await GetUserResultAsync(request).ConfigureAwait(false);
    }
    #endregion
}
