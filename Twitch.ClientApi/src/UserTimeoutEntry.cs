/*
 * Records one user's timeout in a broadcaster's channel. CreatedAt is non-nullable, so a missing
 * field leaves DateTime.MinValue, while EndTime stays null.
 */
using Newtonsoft.Json;
using System;

public class UserTimeoutEntry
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
