/*
 * Plain data types that Newtonsoft.Json fills from snake_case JSON keys through [JsonProperty]
 * mappings onto private backing fields. AnalyticsPage nests a list of LeaderboardEntry rows and
 * one DateRange. DateRange keeps its timestamps as the raw strings it received and turns them into
 * DateTime? values only when StartedDate or EndedDate is read. ExpiringUser keeps expires_at as a
 * raw string and has no parsed form.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class ExpiringUser
{
    private string _id;
    private string _identity;
    private string _expiryDate;

    [JsonProperty("user_id")]
    public string Id { get => _id; set => _id = value; }

    /// <summary>
    /// Display carries the JSON user_name key. The stored field name differs from the property
    /// name, so search by the JSON key when tracing data.
    /// </summary>
    [JsonProperty("user_name")]
    public string Display { get => _identity; set => _identity = value; }

    [JsonProperty("expires_at")]
    public string ExpiresAt { get => _expiryDate; set => _expiryDate = value; }
}

/// <summary>
/// Total is read from its own "total" key and is not computed from Data.Count, so the two can
/// differ.
/// </summary>
public class AnalyticsPage
{
    private List<LeaderboardEntry> _data;
    private DateRange _dateRange;
    private int _total;

    [JsonProperty("data")]
    public List<LeaderboardEntry> Data { get => _data; set => _data = value; }

    [JsonProperty("date_range")]
    public DateRange DateRange { get => _dateRange; set => _dateRange = value; }

    [JsonProperty("total")]
    public int Total { get => _total; set => _total = value; }
}

public class LeaderboardEntry
{
    private string _userId;
    private string _userLogin;
    private string _userName;
    private int _rank;
    private int _score;

    [JsonProperty("user_id")]
    public string Id { get => _userId; set => _userId = value; }

    /// <summary>
    /// Name takes user_login and Display takes user_name, so the login and the shown name stay
    /// separate values.
    /// </summary>
    [JsonProperty("user_login")]
    public string Name { get => _userLogin; set => _userLogin = value; }

    [JsonProperty("user_name")]
    public string Display { get => _userName; set => _userName = value; }

    [JsonProperty("rank")]
    public int Rank { get => _rank; set => _rank = value; }

    [JsonProperty("score")]
    public int Score { get => _score; set => _score = value; }
}

public class DateRange
{
    private string _startedAt;
    private string _endedAt;

    [JsonProperty("started_at")]
    public string StartedAt { get => _startedAt; set => _startedAt = value; }

    [JsonProperty("ended_at")]
    public string EndedAt { get => _endedAt; set => _endedAt = value; }

    /// <summary>
    /// [JsonIgnore] keeps these computed values out of serialized output. They are parsed again on
    /// every read and not cached, so changing StartedAt changes the next StartedDate.
    /// </summary>
    [JsonIgnore]
    public DateTime? StartedDate => ParseDate(StartedAt);

    /// <summary>
    /// Reads the backing field directly, which holds the same value EndedAt returns.
    /// </summary>
    [JsonIgnore]
    public DateTime? EndedDate => ParseDate(_endedAt);

    /// <summary>
    /// Both date properties go through this single helper, so changing the parsing rules here
    /// affects both of them.
    /// </summary>
    internal static DateTime? ParseDate(string value)
    {
        return DateTimeParser.Parse(value);
    }
}
