using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : IrcClientBase
{
    private async Task SendRequestAsync(string name)
    {
        // Passes false and zero attempts, unlike RetryRequestAsync which passes true with the
        // caller's count.
        await Credentials.SendRequestWithRetry(name, false, 0);
    }

    private async Task RetryRequestAsync(string name, int attempts)
    {
        await Credentials.SendRequestWithRetry(name, true, attempts);
    }

    /// <summary>
    /// Get the charity campaign the streamer is currently fundraising for.
    /// </summary>
    public async Task<CharityData?> GetChannelCharityCampaign()
    {
        // Returns null while disconnected, before Credentials or ChannelUser is touched, so
        // callers must treat null as "not connected" as well as "no campaign".
        if (!IsConnected)
            return null;

        return await Credentials.FetchCharityData(ChannelUser.Id).ConfigureAwait(false);
    }

    /// <summary>
    /// Get shield mode status for the channel.
    /// </summary>
    /// <param name="token">User Access Token.</param>
    public async Task<ShieldModeStatus?> GetShieldModeStatus(string token)
    {
        // Unlike the charity lookup, no IsConnected check guards this call.
        return await Credentials.FetchShieldModeStatus(token, ChannelUser.Id);
    }

    private async Task<bool> GetUserFlag(string name)
    {
        return await Credentials.FetchUserFlag(name, ChannelUser.Id);
    }
}
