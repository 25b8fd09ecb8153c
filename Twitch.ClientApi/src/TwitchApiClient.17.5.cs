/*
 * Builds Twitch kraken URLs for user and chat-badge lookups and hands each one to the class's
 * shared request helpers. Looking up one channel's game reuses the multi-login lookup and keeps
 * only its first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<GameInfo> GetChannelGame(string twitchName)
    {
        var info = await GetChannelInfo2(new List<string> { twitchName }).ConfigureAwait(false);
        // A null or empty result gives null rather than an exception.
        var col = info != null && info.Count > 0 ? info[0] : null;
        return col;
    }

    public async Task<ChannelInfo> GetChannelInfo(string twitchName)
    {
        var url = $"https://api.twitch.tv/kraken/users?login={twitchName}";
        var data = await GetChannelRequest(url).ConfigureAwait(false);
        return data;
    }

    private async Task<ChannelInfo> GetChannelInfoById(string twitchId)
    {
        var url = $"https://api.twitch.tv/kraken/users/{twitchId}";
        var data = await GetChannelRequest(url).ConfigureAwait(false);
        return data;
    }

    public async Task<List<TwitchApiBadge>> GetBadges()
    {
        var url = "https://api.twitch.tv/kraken/chat/badges";
        var data = await GetRequest<ApiResponse<TwitchApiBadge>>(url).ConfigureAwait(false);
        // The entries are copied into a new list, so an empty response returns an empty list.
        var col = new List<TwitchApiBadge>();
        if (data.Data.Count > 0)
        {
            col.AddRange(data.Data);
        }
        return col;
    }

    public async Task<List<GameInfo>> GetChannelInfo2(List<string> twitchNames)
    {
        // For the names "a" and "b", the join gives "a&login=b", and the URL becomes
        // "users?login=a&login=b".
        var loginsList = string.Join("&login=", twitchNames);
        var loginsFinal = loginsList.TrimStart('&');
        var url = "https://api.twitch.tv/kraken/users?login=" + loginsFinal;
        var data = await GetListRequest<GameInfo>(url, -1).ConfigureAwait(false);
        return data;
    }
}
