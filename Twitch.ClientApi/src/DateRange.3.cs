/*
 * Holds a JSON date range as raw strings and exposes each as a nullable DateTime.
 */
using System;
using Newtonsoft.Json;
public class DateRange
{
    public DateRange() { }

    [JsonProperty("started_at")]
    public string StartedAt { get; set; }

    [JsonProperty("ended_at")]
    public string EndedAt { get; set; }

    /// <summary>
    /// Parsed again on every read and left out of JSON in both directions.
    /// </summary>
    [JsonIgnore]
    public DateTime? StartedDate => TimestampParser.ParseTimestamp(StartedAt);

    [JsonIgnore]
    public DateTime? EndedDate => TimestampParser.ParseTimestamp(EndedAt);

}
