/*
 * Adds a call that turns shield mode on or off for a broadcaster's chat, plus enums and
 * chat-setting key constants nested in the client. The call first reads the current state. It
 * sends a request only when that state differs from the one asked for, and returns the single
 * status object in the response.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    #region Channel Management
    public async Task<ShieldModeStatus> SetModeChatAsync(string broadcasterId, string moderatorId, bool isEnabled)
    {
        // When shield mode is already in the requested state, no request is sent and null comes
        // back. So null means either that nothing needed changing or that the call gave no usable
        // result.
        bool isActive = await IsShieldModeActiveAsync(broadcasterId, moderatorId).ConfigureAwait(false);
        if (isActive && isEnabled) return null;
        if (!isActive && !isEnabled) return null;

        string url = $"https://api.twitch.tv/helix/moderation/shield_mode?broadcaster_id={broadcasterId}&moderator_id={moderatorId}";

        JObject requestBody = new JObject();
        requestBody["is_active"] = isEnabled;

        var result = await SendJsonRequestAsync<DataResponse<ShieldModeStatus>>(url, requestBody).ConfigureAwait(false);
        // A missing response or a data list without exactly one entry yields null.
        if (result == null) return null;
        if (result.Data.Count != 1) return null;

        return result.Data[0];
    }
    #endregion

    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked,
    }

    public enum ArchiveState
    {
        Terminated,
        Archived
    }

    /// <summary>
    /// Private field-name strings for chat settings, usable only inside TwitchApiClient.
    /// </summary>
    private static class ChatSettingKeys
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
