/*
 * Models a leaderboard reply read with Newtonsoft.Json: ranked user entries, the date range they
 * cover and a total. The range stores its timestamps as the raw JSON strings and converts them
 * through TimeParser on each read, so callers get nullable DateTimes while the text is kept as
 * received.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LeaderboardResponse
{
    [JsonProperty("data")]
    public List<LeaderboardEntry> Data { get; set; }
    [JsonProperty("date_range")]
    public DateRange DateRange { get; set; }
    [JsonProperty("total")]
    public int Total { get; set; }
}

public class LeaderboardEntry
{
    [JsonProperty("user_id")]
    public string Id { get; set; }
    [JsonProperty("user_login")]
    public string Name { get; set; }
    [JsonProperty("user_name")]
    public string Display { get; set; }
    [JsonProperty("rank")]
    public int Rank { get; set; }
    [JsonProperty("score")]
    public int Score { get; set; }
}

public class DateRange
{
    [JsonProperty("started_at")]
    public string StartedAtText { get; set; }
    [JsonProperty("ended_at")]
    public string EndedAtText { get; set; }

    /// <summary>
    /// JsonIgnore keeps these derived values out of serialization, so only the raw text is written
    /// back.
    /// </summary>
    [JsonIgnore]
    public DateTime? StartedAt => ParseTimestamp(StartedAtText);
    [JsonIgnore]
    public DateTime? EndedAt => ParseTimestamp(EndedAtText);

    internal static DateTime? ParseTimestamp(string dt)
    {
        return TimeParser.GetDateFromJson(dt);
    }
}
