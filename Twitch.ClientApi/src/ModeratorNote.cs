/*
 * Holds one moderator note mapped from JSON by Newtonsoft attributes. The three timestamps are
 * nullable, so a missing field leaves them null instead of a default date.
 */
using Newtonsoft.Json;
using System;

public class ModeratorNote
{
    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get; set; }

    [JsonProperty("moderator_id")]
    public string ModeratorId { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonProperty("updated_at")]
    public DateTime? UpdatedAt { get; set; }

    [JsonProperty("expires_at")]
    public DateTime? ExpiresAt { get; set; }
}
