/*
 * Payload that holds one session object, which EventSubMessage uses for one of its message types.
 */
using Newtonsoft.Json;

public class SessionPayload : MessagePayload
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
