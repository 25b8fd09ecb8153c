/*
 * Answers whether a user follows or moderates a channel by awaiting the matching SessionState
 * check and returning its result unchanged.
 */
using System.Threading.Tasks;

public partial class TwitchChatClient : TwitchChatClientBase
{
    public async Task<bool> IsFollowingAsync(string channelName, string userName)
    {
        // ConfigureAwait(false) lets the continuation run without the captured synchronization
        // context.
        return await SessionState.CheckFollowingAsync(channelName, userName).ConfigureAwait(false);
    }

    public async Task<bool> IsModeratorAsync(string channelName, string userName)
    {
        return await SessionState.CheckModerationAsync(channelName, userName).ConfigureAwait(false);
    }
}
