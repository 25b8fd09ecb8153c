/*
 * ModerationNote holds a moderation note as JSON-mapped properties backed by private fields: the
 * IDs of the broadcaster, the moderator and the note, the text, and three timestamps.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using System;

public class ModerationNote
{
    private string _broadcasterId;
    private string _moderatorId;
    private string _id;
    private string _text;
    /// <summary>
    /// The timestamps are nullable, so keys that are absent or null leave them null instead of
    /// failing deserialization or defaulting to DateTime.MinValue.
    /// </summary>
    private DateTime? _createdAt;
    private DateTime? _updatedAt;
    private DateTime? _expiresAt;

    [JsonProperty("broadcaster_id")]
    public string BroadcasterId { get => _broadcasterId; set => _broadcasterId = value; }

    [JsonProperty("moderator_id")]
    public string ModeratorId { get => _moderatorId; set => _moderatorId = value; }

    [JsonProperty("id")]
    public string Id { get => _id; set => _id = value; }

    [JsonProperty("text")]
    public string Text { get => _text; set => _text = value; }

    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get => _createdAt; set => _createdAt = value; }
    
    [JsonProperty("updated_at")]
    public DateTime? UpdatedAt { get => _updatedAt; set => _updatedAt = value; }

    [JsonProperty("expires_at")]
    public DateTime? ExpiresAt { get => _expiresAt; set => _expiresAt = value; }
}
