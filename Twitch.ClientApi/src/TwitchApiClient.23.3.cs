/*
 * Fetches follow and team data through the client's JSON helpers, building each request path from
 * strings returned by Module calls plus the caller's identifiers. UserFollowsAsync passes a
 * one-item list to UserFollowersStreamerFilterAsync, which collects every page of follow records
 * and reduces them to distinct target logins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<Tuple<int, int>> GetUserFollowsCountAsync(string userId)
    {
        string url = Module.q<string>(-972480711) + userId + Module.r<string>(1009995049);
        var response = await GetJsonAsync<HelixResponse<List<ChannelRecord>>>(url).ConfigureAwait(false);

        // Missing Total or Count values become 0.
        return Tuple.Create(response.Total.GetValueOrDefault(), response.Count.GetValueOrDefault());
    }

    public async Task<bool> UserFollowsAsync(string from, int to)
    {
        var response = await UserFollowersStreamerFilterAsync(from, new List<int> { to }).ConfigureAwait(false);

        // True only when exactly one distinct login comes back.
        return response.Count == 1;
    }

    public async Task<List<string>> UserFollowersStreamerFilterAsync(string userLogin, IEnumerable<int> streamers)
    {
        // Any leading '&' characters are trimmed from the joined streamer list.
        var parameter = string.Join(Module.s<string>(1830728529), streamers).TrimStart('&');

        var to = Module.s<string>(228755923) + userLogin + Module.q<string>(-1401189050) + parameter;
        var response = await GetAllPagesAsync<ChannelRecord>(to, -1).ConfigureAwait(false);

        // Distinct makes a target that appears on several pages count once.
        return response.Select(e => e.ToUser_login).Distinct().ToList();
    }

    public async Task<List<TeamInfo>> GetChannelTeamsAsync(string username)
    {
        string path = $"{Module.r<string>(-378509341)}{username}";
        var data = await GetJsonAsync<ListResponse<TeamInfo>>(path).ConfigureAwait(false);

        // Null or empty Items both yield a new empty list, so callers never receive null.
        return data.Items?.Count > 0 ? data.Items : new List<TeamInfo>();
    }
}
