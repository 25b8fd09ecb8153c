/*
 * Answers yes/no questions about channels, viewers, follows and bans by forwarding each call to
 * Api2 and returning its result. The follow and ban checks also pass the connected user's id, so
 * ConnectedUser must be set before they are called.
 */
using System.Threading.Tasks;

public partial class CharityClient : IrcClientBase
{
    public async Task<bool> CheckChannelAsync(string channelName, string viewerName)
    {
        var result = await Api2.CheckChannelAsync(channelName, viewerName).ConfigureAwait(false);
        return result;
    }

    public async Task<bool> CheckViewerAsync(string channelName, string viewerName)
    {
        var result = await Api2.CheckViewerAsync(channelName, viewerName).ConfigureAwait(false);
        return result;
    }

    public async Task<bool> CheckFollowAsync(string channelName, string viewerName, string viewerId)
    {
        var result = await Api2.CheckFollowAsync(channelName, ConnectedUser.Id, viewerName, viewerId);
        return result;
    }

    public async Task<bool> HasFollowRecordAsync(string channelName, string viewerName, string cursor)
    {
        // Any non-null result from Api2 counts as a follow record; only null yields false.
        var record = await Api2.FetchFollowsAsync(channelName, viewerName, 0, cursor).ConfigureAwait(false);
        return record != null;
    }

    public async Task<bool> CheckBanAsync(string channelName)
    {
        // The ban check uses the connected user's id, not a viewer's.
        var result = await Api2.CheckBanAsync(channelName, ConnectedUser.Id).ConfigureAwait(false);
        return result;
    }
}
