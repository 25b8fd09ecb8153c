/*
 * Transport block of a subscription, holding the delivery method and the session id, each null
 * when its field is absent.
 */
using Newtonsoft.Json;

public class TransportInfo
{
	private string _method;

	private string _sessionId;

	[JsonProperty("method")]
	public string Method
	{
		get
		{
			return _method;
		}
		set
		{
			_method = value;
		}
	}

	[JsonProperty("session_id")]
	public string SessionId
	{
		get
		{
			return _sessionId;
		}
		set
		{
			_sessionId = value;
		}
	}
}
