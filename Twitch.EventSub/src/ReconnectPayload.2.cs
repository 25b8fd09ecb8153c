/*
 * Payload that holds one session object, read from the JSON field "session".
 */
using Newtonsoft.Json;

public class ReconnectPayload : MessagePayload
{
	private SessionInfo _session;

	[JsonProperty("session")]
	public SessionInfo Session
	{
		get
		{
			return _session;
		}
		set
		{
			_session = value;
		}
	}
}
