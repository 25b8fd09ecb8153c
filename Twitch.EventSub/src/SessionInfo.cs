using System;

/// <summary>
/// Session details shared by the welcome and reconnect payloads.
/// </summary>
public class SessionInfo
{
    /// <summary>
    /// An ID that uniquely identifies this WebSocket connection.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("id")]
    public string Id { get; set; }

    /// <summary>
    /// The connection's status.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("status")]
    public string Status { get; set; }

    /// <summary>
    /// The UTC date and time that the connection was created.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("connected_at")]
    public DateTime ConnectedAt { get; set; }

    /// <summary>
    /// The maximum number of seconds that you should expect silence before receiving a keepalive message. 
    /// </summary>
    [Newtonsoft.Json.JsonProperty("keepalive_timeout_seconds")]
    public int? KeepaliveTimeoutSeconds { get; set; }

    /// <summary>
    /// The URL to reconnect to if you get a Reconnect message.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("reconnect_url")]
    public string ReconnectUrl { get; set; }
}
