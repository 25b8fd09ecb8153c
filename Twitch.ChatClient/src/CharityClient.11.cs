/*
 * Forwards channel checks, charity data and shield mode queries to Api2, most passing the
 * connected user's id; the Task-only methods hand back no value from their calls.
 */
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class CharityClient : IrcClientBase
{
    public async Task IsChannelFollowedBy(string channel)
        => await this.Api2.CheckChannelAsync(channel, true).ConfigureAwait(false);

    /// <summary>
    /// Passes false and 0 to the same call that IsFollowAlerts makes with true and its nt argument.
    /// </summary>
    public async Task IsChannelBeingFollowedBy(string channel)
        => await this.Api2.CheckChannelCountAsync(channel, false, 0);

    public async Task IsFollowAlerts(string ui, int nt)
        => await this.Api2.CheckChannelCountAsync(ui, true, nt);

    public async Task<CharityData> GetCharity()
    {
        // When ShouldReconnect is false, null is returned without calling the API.
        if (!this.ShouldReconnect)
            return null;

        return await this.Api2.GetCharityAsync(this.ConnectedUser.Id).ConfigureAwait(false);
    }

    public async Task<ShieldModeStatus> GetShieldMode(string cid)
        => await this.Api2.GetShieldModeStatusAsync(cid, ConnectedUser.Id);

    public async Task<bool> IsChannelUsingFollowing(string cid)
        => await this.Api2.CheckChannelUserAsync(cid, ConnectedUser.Id);
}
