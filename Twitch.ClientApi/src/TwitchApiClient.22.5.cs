/*
 * Looks up user and channel records by joining a fixed path string with the caller's identifier
 * and passing the result to the shared fetch helpers. Each await uses ConfigureAwait(false), so
 * execution does not resume on the captured context.
 */
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;

public partial class TwitchApiClient {

    async Task<TwitchUser> GetUser(string username) {
        var path = "USER_PATH_PREFIX" + username;
        var res = await this.FetchChannelInfoAsync(path).ConfigureAwait(false);
        return res;
    }

    public async Task<TwitchUser> GetUserByLogin(string login) {
        var path = "LOGIN_PATH_PREFIX" + login;
        var res = await this.FetchChannelInfoAsync(path).ConfigureAwait(false);
        return res;
    }

    public async Task<ChannelInfo> GetBadgesByChannelId(string broadcastId) {
        Log.Debug("Attempting to get Badges for Channel ID {broadcastId}", broadcastId);
        var res = await this.GetJsonAsync<ApiResponse<ChannelInfo>>(broadcastId).ConfigureAwait(false);
        // An empty list gives null; otherwise the first entry is returned, even when more entries
        // are present.
        if (res.Data.Count > 0) {
            return res.Data[0];
        }
        return null;
    }

    public async Task<ChannelEntry2> GetEmotesByChannelId(string broadcastId) {
        var path = "EMOTES_PATH_PREFIX" + broadcastId;
        Log.Debug("Attempting to get Emotes for Channel ID {broadcastId}", path);
        var res = await this.GetJsonAsync<ApiResponse<ChannelEntry2>>(path).ConfigureAwait(false);
        // Unlike the badge lookup, this needs exactly one entry, so zero or several entries both
        // give null.
        if (res.Data.Count == 1) {
            return res.Data[0];
        }
        return null;
    }
}
