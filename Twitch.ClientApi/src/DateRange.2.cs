/*
 * Holds a date range read from JSON as raw timestamp strings. StartedOn and EndedOn parse those
 * strings on every read and never write back, so the stored text is never changed.
 */
using Newtonsoft.Json;
using System;

public class DateRange
{
    private string _startedAt;
    private string _endedAt;

    [JsonProperty("started_at")]
    public string StartedAt
    {
        get { return _startedAt; }
        set { _startedAt = value; }
    }

    [JsonProperty("ended_at")]
    public string EndedAt
    {
        get { return _endedAt; }
        set { _endedAt = value; }
    }

    [JsonIgnore]
    public DateTime? StartedOn
    {
        get { return ParseTimestamp(_startedAt); }
    }

    [JsonIgnore]
    public DateTime? EndedOn
    {
        get { return ParseTimestamp(_endedAt); }
    }

    /// <summary>
    /// Both read-only getters use this one parser. Its result is nullable.
    /// </summary>
    static internal DateTime? ParseTimestamp(string text)
    {
        return DateTimeParser.ParseISO8601(text);
    }
}
