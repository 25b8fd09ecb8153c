/*
 * Holds a moderator note tied to a broadcaster as JSON-mapped properties. Each property reads and
 * writes its own private field directly, with no checks or conversions.
 */
using Newtonsoft.Json;
using System;

public class ModeratorComment
{
    #region BackingJsonFields

    /// <summary>
    /// These fields carry no JSON attributes, so serialization goes only through the public
    /// properties that wrap them.
    /// </summary>
    private string _broadcasterId;
    private string _moderatorId;
    private string _id;
    private string _text;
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
    /// <summary>
    /// The timestamps are nullable, so a missing or null JSON value leaves them null rather than
    /// DateTime.MinValue.
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime? CreatedAt { get => _createdAt; set => _createdAt = value; }
    [JsonProperty("updated_at")]
    public DateTime? UpdatedAt { get => _updatedAt; set => _updatedAt = value; }
    [JsonProperty("expires_at")]
    public DateTime? ExpiresAt { get => _expiresAt; set => _expiresAt = value; }

    #endregion
}
