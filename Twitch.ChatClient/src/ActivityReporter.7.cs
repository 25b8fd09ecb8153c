/*
 * Asks the transport to confirm a shield for a user in another channel, returning false when
 * disconnected or targeting the current user's own channel.
 */
using System.Threading.Tasks;

public partial class ActivityReporter : TwitchChatClientBase {
    public async Task<bool> ConfirmShieldAsync(string channelId, string userId) {
        if (!IsConnected) {
            return false;
        }

        if (channelId == CurrentUser.Id) {
            return false;
        }

        // The transport's boolean passes through unchanged; ConfigureAwait(false) keeps the
        // continuation off the caller's synchronization context.
        return await Transport.ConfirmShieldAsync(CurrentUser.Id, channelId, userId).ConfigureAwait(false);
    }
}
