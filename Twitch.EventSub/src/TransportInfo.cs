/// <summary>
/// Delivery settings for a subscription; SessionId pairs it with a live session.
/// </summary>
public class TransportInfo
{
    /// <summary>
    /// The transport method for receiving events.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("method")]
    public string Method { get; set; }

    /// <summary>
    /// The connection identification string.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("session_id")]
    public string SessionId { get; set; }
}
