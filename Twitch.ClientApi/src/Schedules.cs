/*
 * Maps a leaderboard response: ranked user entries, the date range they cover and a total count.
 * The date range keeps the raw strings from JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LeaderboardPage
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
    public string StartedAt { get; set; }

    [JsonProperty("ended_at")]
    public string EndedAt { get; set; }

    /// <summary>
    /// Parsed again through DateTimeParser on every read, with nothing cached. JsonIgnore keeps
    /// this and EndedAtDateTime out of serialization.
    /// </summary>
    [JsonIgnore]
    public DateTime? StartedAtDateTime => DateTimeParser.StringToDate(StartedAt);

    [JsonIgnore]
    public DateTime? EndedAtDateTime => DateTimeParser.StringToDate(EndedAt);
}
