/*
 * Carries the details of one shoutout (moderator, target broadcaster, viewer count and three
 * timestamps) as event arguments. It can be filled in two ways: Newtonsoft.Json sets the
 * properties from snake_case JSON keys, or the second constructor copies them from a Notebook
 * object.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ShoutoutEventArgs : EventArgs
{
	private string _moderatorUserId;
	private string _moderatorUserName;
	private string _moderatorUserLogin;
	private string _toBroadcasterUserId;
	private string _toBroadcasterUserLogin;

	private string _toBroadcasterUserName;

	/// <summary>
	/// If a JSON payload omits a key, Newtonsoft leaves the matching field at its default: 0 for
	/// the count and DateTime.MinValue for the timestamps.
	/// </summary>
	private int _viewerCount;
	private DateTime _startedAt;
	private DateTime _cooldownEndsAt;
	private DateTime _targetCooldownEndsAt;

	/// <summary>
	/// The JsonProperty name, not the C# property name, fixes the JSON key used for reading and
	/// writing, so renaming a property keeps the wire format.
	/// </summary>
	[JsonProperty("moderator_user_id")]
	public string ModeratorUserId
	{
		get { return _moderatorUserId; }
		set { _moderatorUserId = value; }
	}

	[JsonProperty("moderator_user_name")]
	public string ModeratorUserName
	{
		get { return _moderatorUserName; }
		set { _moderatorUserName = value; }
	}

	[JsonProperty("moderator_user_login")]
	public string ModeratorUserLogin
	{
		get { return _moderatorUserLogin; }
		set { _moderatorUserLogin = value; }
	}

	[JsonProperty("to_broadcaster_user_id")]
	public string ToBroadcasterUserId
	{
		get { return _toBroadcasterUserId; }
		set { _toBroadcasterUserId = value; }
	}

	[JsonProperty("to_broadcaster_user_login")]
	public string ToBroadcasterUserLogin
	{
		get { return _toBroadcasterUserLogin; }
		set { _toBroadcasterUserLogin = value; }
	}

	[JsonProperty("to_broadcaster_user_name")]
	public string ToBroadcasterUserName
	{
		get { return _toBroadcasterUserName; }
		set { _toBroadcasterUserName = value; }
	}

	[JsonProperty("viewer_count")]
	public int ViewerCount
	{
		get { return _viewerCount; }
		set { _viewerCount = value; }
	}

	[JsonProperty("started_at")]
	public DateTime StartedAt
	{
		get { return _startedAt; }
		set { _startedAt = value; }
	}

	[JsonProperty("cooldown_ends_at")]
	public DateTime CooldownEndsAt
	{
		get { return _cooldownEndsAt; }
		set { _cooldownEndsAt = value; }
	}

	[JsonProperty("target_cooldown_ends_at")]
	public DateTime TargetCooldownEndsAt
	{
		get { return _targetCooldownEndsAt; }
		set { _targetCooldownEndsAt = value; }
	}

	/// <summary>
	/// Newtonsoft.Json can use this constructor to create the object before it assigns each
	/// property from JSON.
	/// </summary>
	public ShoutoutEventArgs()
	{
	}

	/// <summary>
	/// Copies all ten values from the notebook; a null notebook throws NullReferenceException on
	/// the first read.
	/// </summary>
	public ShoutoutEventArgs(Notebook notebook)
	{
		ModeratorUserId = notebook.ModeratorUserId;
		ModeratorUserName = notebook.ModeratorUserName;
		ModeratorUserLogin = notebook.ModeratorUserLogin;
		ToBroadcasterUserId = notebook.ToBroadcasterUserId;
		ToBroadcasterUserName = notebook.ToBroadcasterUserName;
		ToBroadcasterUserLogin = notebook.ToBroadcasterUserLogin;
		ViewerCount = notebook.ViewerCount;
		StartedAt = notebook.StartedAt;
		CooldownEndsAt = notebook.CooldownEndsAt;
		TargetCooldownEndsAt = notebook.TargetCooldownEndsAt;
	}
}
