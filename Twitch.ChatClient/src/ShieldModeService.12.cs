/*
 * Forwards shield-mode status lookups and user access checks to Credentials, supplying the current
 * user's id in each call.
 */
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class ShieldModeService : ChatServiceBase
{
    public async Task<ShieldModeStatus> GetShieldModeStatusAsync(string channelId, bool forceRefresh)
    {
        return await Credentials.GetShieldModeStatusAsync(channelId, CurrentUser.Id, forceRefresh);
    }

    public async Task<bool> CheckUserAccessAsync(string expectedUserId, string targetId)
    {
        if (!IsConnected)
        {
            return false;
        }

        // An expected user who is the current user yields false, as a disconnected client does,
        // without calling Credentials.
        if (expectedUserId == CurrentUser.Id)
        {
            return false;
        }

        return await Credentials.CheckUserAccessAsync(CurrentUser.Id, expectedUserId, targetId).ConfigureAwait(false);
    }
}
