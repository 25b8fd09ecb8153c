/*
 * Subscription record filled by Json.NET from snake_case fields, including a string-to-string
 * condition map and a nested TransportInfo. A number or date that is absent keeps its default, so
 * Cost stays 0 and CreatedAt stays DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SubscriptionInfo
{
	private string _id;

	private string _status;

	private string _type;

	private string _version;

	private int _cost;

	/// <summary>
	/// Starts empty, so a message without a condition field still yields a usable map; an explicit
	/// JSON null replaces it with null.
	/// </summary>
	private Dictionary<string, string> _condition = new Dictionary<string, string>();

	/// <summary>
	/// Stays null when the transport field is absent.
	/// </summary>
	private TransportInfo _transport;

	private DateTime _createdAt;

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

	[JsonProperty("type")]
	public string Type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
		}
	}

	[JsonProperty("version")]
	public string Version
	{
		get
		{
			return _version;
		}
		set
		{
			_version = value;
		}
	}

	[JsonProperty("cost")]
	public int Cost
	{
		get
		{
			return _cost;
		}
		set
		{
			_cost = value;
		}
	}

	[JsonProperty("condition")]
	public Dictionary<string, string> Condition
	{
		get
		{
			return _condition;
		}
		set
		{
			_condition = value;
		}
	}

	[JsonProperty("transport")]
	public TransportInfo Transport
	{
		get
		{
			return _transport;
		}
		set
		{
			_transport = value;
		}
	}

	[JsonProperty("created_at")]
	public DateTime CreatedAt
	{
		get
		{
			return _createdAt;
		}
		set
		{
			_createdAt = value;
		}
	}
}
