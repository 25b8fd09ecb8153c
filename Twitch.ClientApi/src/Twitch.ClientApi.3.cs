/*
 * Toggles a named on/off setting through helpers on PageLoader, and declares the JSON-mapped
 * models and enums that go with it. SetEnabledAsync first awaits a bool for the name and
 * description pair, sends a request only when that bool differs from the wanted state, and unwraps
 * a one-item response. The model classes are Newtonsoft.Json property bags in which each public
 * property maps one snake_case key onto a private backing field. DateRange also offers computed,
 * non-serialized date views over its raw strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common;

public partial class PageLoader
{
    /// <summary>
    /// Returns null in three cases: no change was needed, the helper gave no response, or the
    /// response list did not hold exactly one item. Callers therefore cannot tell a skipped toggle
    /// from a failed one by the result alone.
    /// </summary>
    public async Task<_JAfe7YUMZ9TbopEANZIO4gXLMcW> SetEnabledAsync(string name, string description, bool isEnabled)
    {
        // ConfigureAwait(false) is used on both awaits, so the rest of the method may resume off
        // the caller's synchronization context.
        bool current = await this._iSMiaoUhJXiNYjpFILFeT7nCdDKA(name, description).ConfigureAwait(false);
        // When the awaited bool already equals isEnabled, no request is sent. For example, current
        // true and isEnabled true returns null here.
        if (current && isEnabled)
        {
            return null;
        }
        // This is the mirror case, where both are false, so together these two checks let only a
        // real state change reach the request.
        if (!current && !isEnabled)
        {
            return null;
        }
        // The name and the description are spliced into the URL in that order, each after a fixed
        // piece.
        string url = "<unreadable-1>" + name + "<unreadable-2>" + description;
        JObject body = new JObject();
        // The body holds a single key set to the requested boolean.
        body["<unreadable-3>"] = isEnabled;
        // The generic helper takes the URL and body and yields the response typed as ApiResponse3
        // of the item type.
        ApiResponse3<_JAfe7YUMZ9TbopEANZIO4gXLMcW> response = await this._7uXRSxOMJqkvS8uZlWpvtziVao<ApiResponse3<_JAfe7YUMZ9TbopEANZIO4gXLMcW>>(url, body).ConfigureAwait(false);
        if (response == null)
        {
            return null;
        }
        // Only a list of exactly one item is accepted. A count of 0 or 2 both return null instead
        // of picking an element.
        if (response._1wW7HhmavuxzLVYAoCjFwkIhNeK.Count != 1)
        {
            return null;
        }
        return response._1wW7HhmavuxzLVYAoCjFwkIhNeK[0];
    }

    /// <summary>
    /// Lists three ways a prediction can end: Resolved, Canceled and Locked.
    /// </summary>
    public enum PredictionEndType
    {
        Resolved,
        Canceled,
        Locked
    }

    /// <summary>
    /// Holds the snake_case key strings for chat mode settings, paired so that each timed mode
    /// (slow, follower, non-moderator delay) has a flag key and a duration key.
    /// </summary>
    private static class ChatModeKeys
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
    /// Two states, Terminated and Archived.
    /// </summary>
    public enum ArchiveStatus
    {
        Terminated,
        Archived
    }


}

/// <summary>
/// Marked Serializable and built on PageItem. LastAdAt is kept as the raw string from JSON, with no
/// date parsing, unlike the DateTime fields of the grant and ban models.
/// </summary>
[Serializable]
public class AdSchedule : PageItem
{
    private int lengthSeconds;

    private string lastAdAt;

    private int prerollFreeTimeSeconds;

    [JsonProperty("length_seconds")]
    public int LengthSeconds
    {
        get
        {
            return this.lengthSeconds;
        }
        set
        {
            this.lengthSeconds = value;
        }
    }

    [JsonProperty("last_ad_at")]
    public string LastAdAt
    {
        get
        {
            return this.lastAdAt;
        }
        set
        {
            this.lastAdAt = value;
        }
    }

    [JsonProperty("preroll_free_time_seconds")]
    public int PrerollFreeTimeSeconds
    {
        get
        {
            return this.prerollFreeTimeSeconds;
        }
        set
        {
            this.prerollFreeTimeSeconds = value;
        }
    }
}

/// <summary>
/// CreatedAt is a non-nullable DateTime, so a missing created_at leaves it at DateTime.MinValue.
/// EndTime is nullable and stays null when end_time is absent or null.
/// </summary>
public class ModeratorGrant
{
    private string broadcasterId;

    private string moderatorId;

    private string userId;

    private DateTime createdAt;

    private DateTime? endTime;

    [JsonProperty("broadcaster_id")]
    public string BroadcasterId
    {
        get
        {
            return this.broadcasterId;
        }
        set
        {
            this.broadcasterId = value;
        }
    }

    [JsonProperty("moderator_id")]
    public string ModeratorId
    {
        get
        {
            return this.moderatorId;
        }
        set
        {
            this.moderatorId = value;
        }
    }

    [JsonProperty("user_id")]
    public string UserId
    {
        get
        {
            return this.userId;
        }
        set
        {
            this.userId = value;
        }
    }

    [JsonProperty("created_at")]
    public DateTime CreatedAt
    {
        get
        {
            return this.createdAt;
        }
        set
        {
            this.createdAt = value;
        }
    }

    [JsonProperty("end_time")]
    public DateTime? EndTime
    {
        get
        {
            return this.endTime;
        }
        set
        {
            this.endTime = value;
        }
    }
}

/// <summary>
/// Both ExpiresAt and CreatedAt are nullable, so a ban without an expiry, or without a creation
/// time, deserializes to null rather than DateTime.MinValue.
/// </summary>
public class BannedUser
{
    private string userId;

    private string userLogin;

    private string userName;

    private DateTime? expiresAt;

    private DateTime? createdAt;

    private string reason;

    private string moderatorId;

    private string moderatorLogin;

    private string moderatorName;

    [JsonProperty("user_id")]
    public string UserId
    {
        get
        {
            return this.userId;
        }
        set
        {
            this.userId = value;
        }
    }

    [JsonProperty("user_login")]
    public string UserLogin
    {
        get
        {
            return this.userLogin;
        }
        set
        {
            this.userLogin = value;
        }
    }

    [JsonProperty("user_name")]
    public string UserName
    {
        get
        {
            return this.userName;
        }
        set
        {
            this.userName = value;
        }
    }

    [JsonProperty("expires_at")]
    public DateTime? ExpiresAt
    {
        get
        {
            return this.expiresAt;
        }
        set
        {
            this.expiresAt = value;
        }
    }

    [JsonProperty("created_at")]
    public DateTime? CreatedAt
    {
        get
        {
            return this.createdAt;
        }
        set
        {
            this.createdAt = value;
        }
    }

    [JsonProperty("reason")]
    public string Reason
    {
        get
        {
            return this.reason;
        }
        set
        {
            this.reason = value;
        }
    }

    [JsonProperty("moderator_id")]
    public string ModeratorId
    {
        get
        {
            return this.moderatorId;
        }
        set
        {
            this.moderatorId = value;
        }
    }

    [JsonProperty("moderator_login")]
    public string ModeratorLogin
    {
        get
        {
            return this.moderatorLogin;
        }
        set
        {
            this.moderatorLogin = value;
        }
    }

    [JsonProperty("moderator_name")]
    public string ModeratorName
    {
        get
        {
            return this.moderatorName;
        }
        set
        {
            this.moderatorName = value;
        }
    }
}

/// <summary>
/// Total is its own JSON field and is not computed from Data, so it can differ from Data.Count.
/// </summary>
public class LeaderboardPage
{
    private List<LeaderboardEntry> data;

    private DateRange dateRange;

    private int total;

    [JsonProperty("data")]
    public List<LeaderboardEntry> Data
    {
        get
        {
            return this.data;
        }
        set
        {
            this.data = value;
        }
    }

    [JsonProperty("date_range")]
    public DateRange DateRange
    {
        get
        {
            return this.dateRange;
        }
        set
        {
            this.dateRange = value;
        }
    }

    [JsonProperty("total")]
    public int Total
    {
        get
        {
            return this.total;
        }
        set
        {
            this.total = value;
        }
    }
}

public class LeaderboardEntry
{
    private string id;

    private string name;

    private string display;

    private int rank;

    private int score;

    /// <summary>
    /// The property names differ from the JSON keys: Id reads user_id, Name reads user_login and
    /// Display reads user_name. Renaming a property keeps the mapping, but changing the attribute
    /// string breaks it.
    /// </summary>
    [JsonProperty("user_id")]
    public string Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    [JsonProperty("user_login")]
    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    [JsonProperty("user_name")]
    public string Display
    {
        get
        {
            return this.display;
        }
        set
        {
            this.display = value;
        }
    }

    [JsonProperty("rank")]
    public int Rank
    {
        get
        {
            return this.rank;
        }
        set
        {
            this.rank = value;
        }
    }

    [JsonProperty("score")]
    public int Score
    {
        get
        {
            return this.score;
        }
        set
        {
            this.score = value;
        }
    }
}

/// <summary>
/// Keeps started_at and ended_at as raw strings so that they round-trip unchanged. The parsed views
/// are derived on demand.
/// </summary>
public class DateRange
{
    private string startedAt;

    private string endedAt;

    [JsonProperty("started_at")]
    public string StartedAt
    {
        get
        {
            return this.startedAt;
        }
        set
        {
            this.startedAt = value;
        }
    }

    [JsonProperty("ended_at")]
    public string EndedAt
    {
        get
        {
            return this.endedAt;
        }
        set
        {
            this.endedAt = value;
        }
    }

    /// <summary>
    /// Re-parsed on every get rather than cached. JsonIgnore keeps it out of both serialization and
    /// deserialization.
    /// </summary>
    [JsonIgnore]
    public DateTime? StartedOn
    {
        get
        {
            return ParseDate(this.StartedAt);
        }
    }

    [JsonIgnore]
    public DateTime? EndedOn
    {
        get
        {
            return ParseDate(this.EndedAt);
        }
    }
    /// <summary>
    /// Both date views go through this single helper, which hands the raw string to
    /// _gMSVmdD2wUAaNhTQG0QJDnFOqrw._RYYmC9C8KupbaFbnBqybOXmutoy and returns its nullable result.
    /// </summary>
    internal static DateTime? ParseDate(string value)
    {
        return _gMSVmdD2wUAaNhTQG0QJDnFOqrw._RYYmC9C8KupbaFbnBqybOXmutoy(value);
    }
}
