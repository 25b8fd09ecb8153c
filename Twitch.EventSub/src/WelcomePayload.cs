using Twitch.EventSub.Models;

/// <summary>
/// Payload kind that carries the details of the new session.
/// </summary>
public class WelcomePayload : MessagePayload
{
    /// <summary>
    /// The current session's information.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("session")]
    public SessionInfo Session { get; set; }
}
