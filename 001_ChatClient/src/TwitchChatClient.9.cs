using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : TwitchChatClientBase
{
    public async Task<bool> CheckChannelAccess(string channelName, string query)
    {
        return await Options.CheckAccessAsync(channelName, query).ConfigureAwait(false);
    }

    public async Task<ShieldModeStatus> ShieldMode(string channelId, bool enabled)
    {
        // The current account's Identity.Id is passed along with the channel and the requested
        // state.
        return await Options.FetchShieldModeStatus(channelId, Identity.Id, enabled);
    }

    public async Task<bool> CheckModerator(string broadcasterId, string moderatorId)
    {
        // When not connected, this returns false before any lookup.
        if (!IsConnected)
            return false;

        // Asking about the account's own channel returns false here without calling Options.
        if (broadcasterId == Identity.Id)
            return false;

        return await Options.CheckModeratorAsync(Identity.Id, broadcasterId, moderatorId).ConfigureAwait(false);
    }
}
