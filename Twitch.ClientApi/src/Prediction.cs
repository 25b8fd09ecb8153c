/*
 * Plain data classes that Newtonsoft.Json fills from the snake_case JSON keys named in each
 * JsonProperty attribute. LeaderboardResponse nests a list of LeaderboardEntry and a DateRange,
 * and DateRange stores its bounds as text that is parsed only when read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ModeratorRecord
{
    [JsonProperty("broadcaster_id")] public string BroadcasterId { get; set; }

    [JsonProperty("moderator_id")] public string ModeratorId { get; set; }

    [JsonProperty("user_id")] public string UserId { get; set; }

    [JsonProperty("created_at")] public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Nullable, so a JSON null here deserializes to null, whereas a null created_at would make
    /// deserialization fail.
    /// </summary>
    [JsonProperty("end_time")] public DateTime? EndTime { get; set; }
}

public class UserTimeout
{
    [JsonProperty("user_id")] public string Id { get; set; }

    [JsonProperty("user_name")] public string Display { get; set; }

    /// <summary>
    /// Kept as the raw string, and this class does no date parsing.
    /// </summary>
    [JsonProperty("expires_at")] public string ExpiresAt { get; set; }
}

public class LeaderboardResponse
{
    [JsonProperty("data")] public List<LeaderboardEntry> Data { get; set; }

    [JsonProperty("date_range")] public DateRange Period { get; set; }

    [JsonProperty("total")] public int Total { get; set; }
}

public class LeaderboardEntry
{
    [JsonProperty("user_id")] public string Id { get; set; }

    [JsonProperty("user_login")] public string Name { get; set; }
    [JsonProperty("user_name")] public string Display { get; set; }

    [JsonProperty("rank")] public int Rank { get; set; }
    [JsonProperty("score")] public int Score { get; set; }
}

public class DateRange
{
    [JsonProperty("started_at")] public string StartedAtText { get; set; }

    [JsonProperty("ended_at")] public string EndedAtText { get; set; }

    /// <summary>
    /// Recomputed through DateParser.Parse on every read; JsonIgnore keeps these out of
    /// serialization so only the text fields round-trip.
    /// </summary>
    [JsonIgnore] public DateTime? StartedAt => DateParser.Parse(StartedAtText);
    [JsonIgnore] public DateTime? EndedAt => DateParser.Parse(EndedAtText);
}

public class ModeratorNote
{
    [JsonProperty("broadcaster_id")] public string BroadcasterId { get; set; }
    [JsonProperty("moderator_id")] public string ModeratorId { get; set; }
    [JsonProperty("id")] public string Id { get; set; }

    [JsonProperty("text")] public string Text { get; set; }

    /// <summary>
    /// Unlike ModeratorRecord, every timestamp here is nullable.
    /// </summary>
    [JsonProperty("created_at")] public DateTime? CreatedAt { get; set; }
    [JsonProperty("updated_at")] public DateTime? UpdatedAt { get; set; }
    [JsonProperty("expires_at")] public DateTime? ExpiresAt { get; set; }
}
