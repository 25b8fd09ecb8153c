/*
 * Serializes a record that links a broadcaster, a moderator and a user, with a required creation
 * time and an optional end time.
 */
using Newtonsoft.Json;
using System;

public class ModeEnableRequest
{
    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get; set; }
    [JsonProperty("moderator_id")]
    public string ModeratorId { get; set; }
    [JsonProperty("user_id")]
    public string UserId { get; set; }
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// Starts as null, so it stays unset unless a value is given.
    /// </summary>
    [JsonProperty("end_time")]
    public DateTime? EndTime { get; set; } = null;
}
