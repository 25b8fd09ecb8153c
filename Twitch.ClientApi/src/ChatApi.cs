/*
 * Adds chat and moderation members to the partial TwitchApiClient: two end-type enums, a table of
 * chat-setting key names, and a shield-mode update. UpdateShieldModeStatus first asks
 * IsShieldModeActive for the current state. It sends the change only when the requested state
 * differs, as a JSON body posted through SendJsonAsync, and then unwraps the single status in the
 * response's Data list. BanRecord is a standalone JSON-mapped record.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked
    }

    /// <summary>
    /// String keys for the chat-setting fields, kept in one place so the JSON names are spelled the
    /// same everywhere.
    /// </summary>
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

    public enum PollEndType
    {
        Terminated,
        Archived
    }

    /// <summary>
    /// A null result means either that no request was needed or that the response did not hold
    /// exactly one status.
    /// </summary>
    public async Task<ShieldModeStatus> UpdateShieldModeStatus(string broadcasterId, string Channel, bool Enabled)
    {
        // This extra read lets the method skip a write that would change nothing.
        bool isActive = await IsShieldModeActive(broadcasterId, Channel).ConfigureAwait(false);
        // For example, if the mode is already active and Enabled is true, the method returns null
        // and no update request is sent.
        if (isActive && Enabled)
            return null;
        if (!isActive && !Enabled)
            return null;

        // The address is built by concatenation: broadcasterId goes first and Channel fills the
        // moderator parameter.
        string id = "<shield-mode-endpoint>" + broadcasterId + "<moderator-parameter>" + Channel;
        JObject jsonObject = new JObject();
        // The body is just {"is_active": true} or {"is_active": false}.
        jsonObject["is_active"] = Enabled;
        ApiResponse<ShieldModeStatus> response = await SendJsonAsync<ApiResponse<ShieldModeStatus>>(id, jsonObject).ConfigureAwait(false);
        if (response == null)
            return null;
        if (response.Data.Count != 1)
            return null;
        ShieldModeStatus status = response.Data[0];

        return status;
    }
}

public class BanRecord
{
    private string _broadcaster_id;
    private string _moderator_id;
    private string _user_id;
    /// <summary>
    /// CreatedAt is not nullable. If created_at is absent it stays at default(DateTime), while
    /// EndTime becomes null when end_time is null or missing.
    /// </summary>
    private DateTime _created_at;
    private DateTime? _end_time;

    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get => _broadcaster_id; set => _broadcaster_id = value; }

    [JsonProperty("moderator_id")]
    public string ModeratorId { get => _moderator_id; set => _moderator_id = value; }

    [JsonProperty("user_id")]
    public string UserId { get => _user_id; set => _user_id = value; }

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get => _created_at; set => _created_at = value; }

    [JsonProperty("end_time")]
    public DateTime? EndTime { get => _end_time; set => _end_time = value; }
}
