/*
 * Defines two JSON-mapped records: a ban naming the banned user, the reason and the acting
 * moderator, and a moderator grant linking broadcaster, moderator and user with its start and
 * optional end time.
 */
using System;
using Newtonsoft.Json;

public class UserBan
{
    [JsonProperty("user_id")]
    public string UserId { get; set; }
    [JsonProperty("user_login")]
    public string UserLogin { get; set; }
    [JsonProperty("user_name")]
    public string UserName { get; set; }
    /// <summary>
    /// Nullable, so a JSON null or missing key gives null here instead of a deserialization error.
    /// </summary>
    [JsonProperty("expires_at")]
    public DateTime? ExpiresAt { get; set; }
    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }
    [JsonProperty("reason")]
    public string Reason { get; set; }
    [JsonProperty("moderator_id")]
    public string ModeratorId { get; set; }
    [JsonProperty("moderator_login")]
    public string ModeratorLogin { get; set; }
    [JsonProperty("moderator_name")]
    public string ModeratorName { get; set; }
}

public class ModeratorGrant
{
    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get; set; }
    [JsonProperty("moderator_id")]
    public string ModeratorId { get; set; }
    [JsonProperty("user_id")]
    public string UserId { get; set; }
    /// <summary>
    /// Not nullable: a JSON null makes Newtonsoft throw, and a missing key leaves
    /// DateTime.MinValue.
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }
    [JsonProperty("end_time")]
    public DateTime? EndTime { get; set; }
}
