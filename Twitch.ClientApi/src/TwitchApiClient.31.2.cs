/*
 * Part of TwitchApiClient that turns shield mode on or off and declares related enums and
 * chat-setting JSON keys. SetShieldModeAsync first reads the current state. It skips the request
 * when the state already matches, and otherwise sends a PUT with an is-active payload and unwraps
 * the single returned status.
 */
using Twitch.Common.Models;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<ShieldModeStatus> SetShieldModeAsync(string channelId, string loggedInUserId, bool isActive)
    {
        var isShieldModeActive = await IsShieldModeActiveAsync(channelId, loggedInUserId).ConfigureAwait(false);
        // Null means no change was needed, and failures below also return null, so callers cannot
        // tell these cases apart.
        if (isShieldModeActive == isActive)
        {
            return null;
        }

        // The four parts are joined with nothing between them, so any separators must already be
        // in the constants.
        var url = string.Format("{0}{1}{2}{3}",
                                TwitchConstants.UsersApiPath,
                                channelId,
                                TwitchConstants.ShieldModePath,
                                loggedInUserId);

        var requestPayload = new JObject();
        requestPayload[TwitchConstants.IsActiveRequestKey] = isActive;
        var result = await PutJsonAsync<ListResultInternal<ShieldModeStatus>>(url, requestPayload).ConfigureAwait(false);

        // Exactly one status is expected. Zero results or several are treated as a failure.
        if (result == null || result.Results.Count != 1)
        {
            return null;
        }

        return result.Results[0];
    }

    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked,
    }

    public enum ArchiveState
    {
        Terminated,
        Archived,
    }

    /// <summary>
    /// Key names for chat settings payloads. The class is private and nested, so only
    /// TwitchApiClient can use them.
    /// </summary>
    private static class ChatSettingsKeys
    {
        public const string SlowMode = "slow_mode";
        public const string SlowModeWaitTime = "slow_mode_wait_time";
        public const string EmoteMode = "emote_mode";
        public const string FollowerMode = "follower_mode";
        public const string FollowerModeDuration = "follower_mode_duration";
        public const string NonModeratorChatDelay = "non_moderator_chat_delay";
        public const string NonModeratorChatDelayDuration = "non_moderator_chat_delay_duration";
        public const string SubscriberMode = "subscriber_mode";
        public const string UniqueChatMode = "unique_chat_mode";
    }
}
