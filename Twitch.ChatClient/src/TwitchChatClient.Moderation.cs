using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : TwitchChatClientBase
{
    public async Task<ShieldModeStatus> ShieldMode(string channelId, bool enabled)
    {
        // The current account's User.Id is passed along with the channel and the requested
        // state.
        return await SessionState.FetchShieldModeStatus(channelId, User.Id, enabled);
    }

    public async Task<bool> CheckModerator(string broadcasterId, string moderatorId)
    {
        // When not connected, this returns false before any lookup.
        if (!IsSocketAlive)
            return false;

        // Asking about the account's own channel returns false here without calling SessionState.
        if (broadcasterId == User.Id)
            return false;

        return await SessionState.CheckModeratorAsync(User.Id, broadcasterId, moderatorId).ConfigureAwait(false);
    }
}
