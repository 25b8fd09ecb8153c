/*
 * Session details filled by Json.NET through the snake_case name on each property. A field that is
 * absent keeps its default: null for the strings, DateTime.MinValue for ConnectedAt and 0 for the
 * timeout.
 */
using System;
using Newtonsoft.Json;

public class SessionInfo
{
	private string _id;

	private string _status;

	private DateTime _connectedAt;

	/// <summary>
	/// Defaults to 0 when the field is absent, or null as in a reconnect message.
	/// </summary>
	private int _keepaliveTimeoutSeconds;

	private string _reconnectUrl;

	[JsonProperty("id")]
	public string Id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}

	[JsonProperty("status")]
	public string Status
	{
		get
		{
			return _status;
		}
		set
		{
			_status = value;
		}
	}

	[JsonProperty("connected_at")]
	public DateTime ConnectedAt
	{
		get
		{
			return _connectedAt;
		}
		set
		{
			_connectedAt = value;
		}
	}

	/// <summary>
	/// Ignore makes Json.NET skip the setter on a JSON null, since a null could not be converted
	/// into this non-nullable int.
	/// </summary>
	[JsonProperty("keepalive_timeout_seconds", NullValueHandling = NullValueHandling.Ignore)]
	public int KeepaliveTimeoutSeconds
	{
		get
		{
			return _keepaliveTimeoutSeconds;
		}
		set
		{
			_keepaliveTimeoutSeconds = value;
		}
	}

	[JsonProperty("reconnect_url")]
	public string ReconnectUrl
	{
		get
		{
			return _reconnectUrl;
		}
		set
		{
			_reconnectUrl = value;
		}
	}
}
