/*
 * Maps a user timeout from JSON: the broadcaster, moderator and target user, a start time and an
 * optional end time.
 */
using System;
using Newtonsoft.Json;

public class UserTimeout
{
    public UserTimeout() { }

    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get; set; }

    [JsonProperty("moderator_id")]
    public string ModeratorId { get; set; }
    
    [JsonProperty("user_id")]
    public string UserId { get; set; }

    /// <summary>
    /// This value is not nullable, so a JSON null here makes deserialization fail.
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("end_time")]
    public DateTime? EndTime { get; set; }
}
