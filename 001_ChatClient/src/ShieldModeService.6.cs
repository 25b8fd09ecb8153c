using System.Threading.Tasks;

public partial class ShieldModeService : TwitchServiceBase
{
    public async Task<bool> IsFollowingAsync(string channelName, string userName)
    {
        return await Credentials.CheckFollowingAsync(channelName, userName).ConfigureAwait(false);
    }

    public async Task<bool> IsModeratorAsync(string channelName, string userName)
    {
        return await Credentials.CheckModerationAsync(channelName, userName).ConfigureAwait(false);
    }

    public async Task<bool> IsFollowingByIdAsync(string channelId, string userId, string targetId)
    {
        // Unlike the other checks, this await has no ConfigureAwait(false), so the continuation
        // resumes on the captured context. The caller's userId goes in after User.Id, the
        // service's own account.
        return await Credentials.CheckFollowAsync(channelId, User.Id, userId, targetId);
    }

    public async Task<bool> RecordExistsAsync(string channelName, string userName, string query)
    {
        var record = await Credentials.FetchRecordAsync(channelName, userName, 0, query).ConfigureAwait(false);
        // Any returned record counts as a match, so a missing record reads as false.
        return record != null;
    }

    public async Task<bool> IsSubscribedAsync(string channelName)
    {
        return await Credentials.CheckSubscriptionAsync(channelName, User.Id).ConfigureAwait(false);
    }
}
