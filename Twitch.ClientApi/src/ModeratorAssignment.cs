/*
 * Moderator assignment read from JSON. EndTime is nullable and can be absent, but a missing
 * created_at leaves CreatedAt at DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

public class ModeratorAssignment
{
    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get; set; }

    [JsonProperty("moderator_id")]
    public string ModeratorId { get; set; }

    [JsonProperty("user_id")]
    public string UserId { get; set; }

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("end_time")]
    public DateTime? EndTime { get; set; }
}
