/*
 * Adds nested enums, chat-setting JSON key constants and a shield-mode update to the partial API
 * client. The update first reads the current state and sends a change only when it differs. It
 * then returns the single resulting status, or null.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked
    }

    public enum ArchiveStatus
    {
        Terminated,
        Archived
    }

    static class ChatModeKeys
    {
        public const string SlowModeKey = "slow_mode";
        public const string SlowModeWaitTimeKey = "slow_mode_wait_time";
        public const string EmoteModeKey = "emote_mode";
        public const string EmoteModeLegacyKey = "emote_mode";
        public const string FollowerModeKey = "follower_mode";
        public const string NonModeratorChatDelayKey = "non_moderator_chat_delay";
        public const string NonModeratorChatDelayLegacyKey = "non_moderator_chat_delay";
        public const string SubscriberModeKey = "subscriber_mode";
        public const string UniqueChatModeKey = "unique_chat_mode";
    }

    public async Task<ShieldModeStatus> UpdateShieldModeAsync(string broadcasterId, string moderatorId, bool enabled)
    {
        // Reading the state first means that no write is sent when the state already matches.
        var isActive = await IsShieldModeActiveAsync(broadcasterId, moderatorId).ConfigureAwait(false);

        // This null means no request was made, and callers cannot tell it apart from an empty
        // response.
        if (isActive == enabled)
            return null;

        var path = "" + broadcasterId + "_" + moderatorId;
        var body = new JObject();
        body["is_active"] = enabled;
        var response = await SendJsonAsync<ApiResponse<ShieldModeStatus>>(path, body).ConfigureAwait(false);

        if (response == null)
            return null;

        var items = response.Data;

        // Exactly one item is expected. Zero or several items give null.
        if (items.Count == 1)
            return items[0];

        return null;
    }
}
