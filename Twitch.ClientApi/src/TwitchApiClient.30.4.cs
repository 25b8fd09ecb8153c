/*
 * Turns shield mode on or off only when the requested state differs from the current one, which is
 * read first through IsShieldModeActiveAsync, then sends a PUT and returns the single status
 * record. The nested enums and chat mode key names sit alongside as shared definitions.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<ShieldModeStatus> UpdateShieldMode(string broadcasterId, string moderatorId, bool enabled = false)
    {
        var isActive = await IsShieldModeActiveAsync(broadcasterId, moderatorId).ConfigureAwait(false);

        // A matching state sends no request. For example, active with enabled true returns null
        // here, so null means either nothing to change or a failed update.
        if (isActive && enabled)
        {
            return null;
        }

        if (!isActive && !enabled)
        {
            return null;
        }

        var request = $"broadcasters/{broadcasterId}/{moderatorId}";
        var body = new JObject
        {
            ["is_active"] = enabled
        };

        var resp = await PutAsync<ApiResponse<ShieldModeStatus>>(request, body).ConfigureAwait(false);

        if (resp == null)
        {
            return null;
        }

        // An empty list or more than one record also yields null.
        if (resp.Data.Count != 1)
        {
            return null;
        }

        return resp.Data[0];
    }

    public enum PredictionEndType
    {
        /// <summary>
        /// Explicit values keep the numbers stable if members are reordered.
        /// </summary>
        Resolved = 0,
        Canceled = 1,
        Locked = 2
    }

    private static class ChatModeNames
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

    public enum EndState
    {
        Terminated = 0,
        Archived = 1
    }
}
