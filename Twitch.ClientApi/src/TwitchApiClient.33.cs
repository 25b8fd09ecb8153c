/*
 * Defines chat setting field names, a method that changes shield mode only when the requested
 * state differs from the current one, and two enums. The method reads the current state first and
 * returns null when nothing needs to change. Otherwise it sends a request built from the channel
 * and token and returns the single status in the response.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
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

    /// <summary>
    /// Sets the shield mode status when it differs from the current one.
    /// </summary>
    /// <returns>The new status, or null when nothing was changed.</returns>
    public async Task<ShieldModeStatus> GetShieldStatus(string channelName, string token, bool shieldActive)
    {
        var isActive = await IsShieldModeActive(channelName, token).ConfigureAwait(false);
        // Together these two checks return null whenever the current state already matches the
        // request, so no message is sent; for example, active and asked to be active returns null.
        if (isActive && shieldActive)
            return null;
        if (!isActive && !shieldActive)
            return null;

        var id = "broadcaster_id=" + channelName + "&moderator_id=" + token;
        var root = new JObject()
        {
            { "PLACEHOLDER_KEY", shieldActive },
        };
        var resp = await SendMessage<ApiResponse3<ShieldModeStatus>>(id, root).ConfigureAwait(false);
        // Returns the status only when exactly one item comes back; a null response or any other
        // count gives null.
        return resp?.Data.Count == 1 ? resp.Data[0] : default;
    }

    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked,
    }

    public enum BroadcastEndState
    {
        Terminated,
        Archived
    }
}
