/*
 * Adapts lower-level fetches of this partial class into results for callers: a user's status list,
 * viewer objects built from paged user records, and a shield-mode flag. Each method awaits its
 * helper with ConfigureAwait(false), so the rest of the method does not resume on the caller's
 * context. A null from a helper becomes null for the status list and false for shield mode.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;

using Module = M_4B3BGqYZprBJa8AsTzB95L7Jxss;

public partial class TwitchApiClient
{
    public async Task<List<TwitchUser>> GetListUserStatusAsync(TwitchUser user)
    {
        List<TwitchUser> result;

        List<TwitchUser> users = await FetchUserStatusAsync(user).ConfigureAwait(false);
        // An empty list still counts as found; only null takes the logging branch and returns
        // null, so callers must check for it.
        if (users != null)
        {
            Log.Debug(Module.p<string>(800474473), user.Name, users.Count);
            result = users;
        }
        else
        {
            Log.Debug(Module.r<string>(-1482292802) + user.Name + Module.o<string>(1916251399));
            result = null;
        }

        return result;
    }

    public async Task<IEnumerable<TwitchUser>> GetListUsersFromGameAsync(string url)
    {
        IEnumerable<TwitchUser> result;

        List<UserRecord> records = await GetPagedListAsync<UserRecord>(Module.q<string>(-1693737249) + url + Module.o<string>(1549030514), -1).ConfigureAwait(false);
        List<TwitchUser> users = new List<TwitchUser>();
        foreach (UserRecord record in records)
        {
            // Every record maps to a viewer, whatever role the user actually holds.
            var value = new TwitchUser
            {
                Id = record.Id,
                Name = record.Login,
                Display = record.Display,
                Role = ViewerRole.Viewer
            };
            users.Add(value);
        }

        result = users;
        return result;
    }

    public async Task<bool> IsShieldModeEnabledForUserAsync(string channel, string token)
    {
        Twitch.Common.Models.Api.ShieldModeStatus status = await GetShieldModeStatusAsync(channel, token).ConfigureAwait(false);
        bool result;
        if (status != null)
            result = status.IsActive;
        else
            result = false;
        return result;
    }
}
