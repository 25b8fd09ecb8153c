/*
 * Forwards channel-flag, charity-campaign and shield-mode requests to Context, adding the current
 * user's id where needed; clearing a flag sends false with value 0, while setting sends true with
 * the given value.
 */
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class ShieldModeService : ChatClientBase
{
    /// <inheritdoc />
    public async Task ClearChannelFlagAsync(string channelId)
        => await Context.SetChannelFlagAsync(channelId, false, 0);

    /// <inheritdoc />
    public async Task SetChannelFlagAsync(string channelId, int flagValue)
        => await Context.SetChannelFlagAsync(channelId, true, flagValue);

    /// <inheritdoc />
    public async Task<CharityData> GetChannelCharityCampaignAsync()
    {
        // Without a connection this returns null and never calls Context, so callers must handle a
        // null campaign.
        if (!IsConnected)
            return null;

        // The campaign is looked up by the current user's own id, since no channel is passed.
        return await Context.GetCharityCampaignAsync(CurrentUser.Id).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<ShieldModeStatus> GetShieldModeStatusAsync(string channelId)
        => await Context.GetShieldModeStatusAsync(channelId, CurrentUser.Id);

    /// <inheritdoc />
    public async Task<bool> UpdateShieldModeStatusAsync(string channelId)
        => await Context.UpdateShieldModeStatusAsync(channelId, CurrentUser.Id);
}
