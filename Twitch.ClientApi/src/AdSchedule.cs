/*
 * Holds ad schedule data mapped from JSON, adding ad length, last ad time and preroll-free seconds
 * to the inherited snooze state.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class AdSchedule : AdSnoozeState
{
    [JsonProperty("length_seconds")]
    public int LengthSeconds { get; set; }
    [JsonProperty("last_ad_at")]
    public DateTime LastAdAt { get; set; }
    [JsonProperty("preroll_free_time_seconds")]
    public int PrerollFreeTimeSeconds { get; set; }
}
