/*
 * Keeps a JSON date range as raw strings and offers nullable DateTime views that are parsed again
 * on every read.
 */
using Newtonsoft.Json;
using System;

public class DateRange
{
    [JsonProperty("started_at")]
    public string StartedAt { get; set; }
    [JsonProperty("ended_at")]
    public string EndedAt { get; set; }

    /// <summary>
    /// Marked JsonIgnore so the parsed view is not written out next to the raw string.
    /// </summary>
    [JsonIgnore]
    public DateTime? StartedAtDate => ParseDate(StartedAt);

    [JsonIgnore]
    public DateTime? EndedAtDate => ParseDate(EndedAt);

    internal static DateTime? ParseDate(string value)
    {
        return DateParser.Parse(value);
    }
}
