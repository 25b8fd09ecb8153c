/*
 * Fetches lists from the Twitch API and shapes them for callers: blocked users, distinct display
 * names, channel items and one shield mode status. Each method joins an id or name with strings
 * from Module into a URL, passes it to GetListAsync, then filters, maps or unpacks the result.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TwitchUser>> GetUserBlocksAsync(string userId)
    {
        var url = Module.s<string>(2131957117) + userId + Module.r<string>(1973024112);

        var original = await this.GetListAsync<UserRecord>(url, -1).ConfigureAwait(false);

        // Records failing HasValidName are dropped before mapping, so ToTwitchUser only sees named
        // records; Distinct then relies on TwitchUser's own equality.
        var users = original
            .Where(UserMapper.Instance.HasValidName)
            .Select(UserMapper.Instance.ToTwitchUser)
            .Distinct()
            .ToList();

        return users;
    }

    public async Task<List<string>> GetBadgesAsync(string channelId)
    {
        var url = Module.r<string>(1137988736) + channelId + Module.r<string>(1973024112);

        var original = await this.GetListAsync<UserRecord>(url, -1).ConfigureAwait(false);

        // No name filter runs here, so every record yields a display name; repeated strings are
        // removed.
        var values = original
            .Select(UserMapper.Instance.GetUserDisplayName)
            .Distinct()
            .ToList();

        return values;
    }

    public async Task<List<ApiItem3>> GetChannelListAsync(string channelName)
    {
        var url = Module.q<string>(1745188923) + channelName;

        // The fetched list is returned unchanged.
        var values = await this.GetListAsync<ApiItem3>(url, -1).ConfigureAwait(false);

        return values;
    }

    public async Task<ShieldModeStatus> GetShieldModeStatusAsync(string channelId, string userId)
    {
        var url = Module.r<string>(-679864302) + channelId + Module.o<string>(1849424993) + userId;

        // An empty list or one with several entries both yield null rather than an exception.
        var list = await this.GetListAsync<ShieldModeStatus>(url, -1).ConfigureAwait(false);

        // should only be one
        if (list.Count == 1)
        {
            return list[0];
        }

        return null;
    }
}
