/*
 * Payload of a welcome message, holding the session details deserialized from its session field.
 */
using Newtonsoft.Json;

public class WelcomePayload : PayloadBase
{
    private SessionInfo session;
    [JsonProperty("session")]
    public SessionInfo Session
    {
        get
        {
            return session;
        }
        set
        {
            session = value;
        }
    }
}
