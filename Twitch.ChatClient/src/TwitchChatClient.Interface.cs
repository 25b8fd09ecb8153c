using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : TwitchChatClientBase
{
    /// <summary>
    /// Get the charity campaign the streamer is currently fundraising for.
    /// </summary>
    public async Task<CharityData?> GetChannelCharityCampaign()
    {
        // Returns null while disconnected, before SessionState or ChannelUser is touched, so
        // callers must treat null as "not connected" as well as "no campaign".
        if (!IsSocketAlive)
            return null;

        return await SessionState.FetchCharityData(channelId).ConfigureAwait(false);
    }

    /// <summary>
    /// Get shield mode status for the channel.
    /// </summary>
    /// <param name="token">User Access Token.</param>
    public async Task<ShieldModeStatus?> GetShieldModeStatus(string token)
    {
        // Unlike the charity lookup, no IsSocketAlive check guards this call.
        return await SessionState.FetchShieldModeStatus(channelId, User.Id);
    }


}
