/*
 * Wraps two user lookups: one fetches a ResponseItem by login through the shared object fetcher,
 * the other returns the list from GetFollowersAsync and logs its count.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
    public async Task<ResponseItem> GetUsersAsync(string login)
    {
        var requestUri = "users?login=" + login;

        return await GetTwitchObjectAsync<ResponseItem>(requestUri).ConfigureAwait(false);
    }

    public async Task<List<TwitchUser>> GetUserAsync(TwitchUser user)
    {
        Log.Debug($"Requesting Data for {user.Name}");
        // A null result is passed on as null, skipping the count log.
        var users = await GetFollowersAsync(user).ConfigureAwait(false);
        if (users != null)
        {
            Log.Debug("Data for user {UserName} retrieved: {Count}", user.Name, users.Count);
            return users;
        }
        return null;
    }
}
