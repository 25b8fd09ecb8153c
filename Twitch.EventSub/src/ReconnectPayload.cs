using Twitch.EventSub.Models;

/// <summary>
/// Payload kind whose session holds the URL to reconnect to.
/// </summary>
public class ReconnectPayload : MessagePayload
{
    /// <summary>
    /// The current session's information.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("session")]
    public SessionInfo Session { get; set; }
}
