using System;
using Newtonsoft.Json;

/// <summary>
/// StartedAt is a DateTimeOffset, unlike the DateTime used by the poll and prediction models, so
/// its offset survives serialization.
/// </summary>
[Serializable]
public class ModeratorSessionEvent : EventArgs
{
	/// <summary>
	/// The moderator's user ID.
	/// </summary>
	[JsonProperty("moderator_user_id")]
	public string ModeratorUserId { get; set; }

	/// <summary>
	/// The user name of the user that has permission to manage messages in the requested broadcaster's chat.
	/// </summary>
	[JsonProperty("moderator_user_name")]
	public string ModeratorUserName { get; set; }

	/// <summary>
	/// The user login of the user that has permission to manage messages in the requested broadcaster's chat.
	/// </summary>
	[JsonProperty("moderator_user_login")]
	public string ModeratorUserLogin { get; set; }

	[JsonProperty("started_at")]
	public DateTimeOffset StartedAt { get; set; }

	/// <summary>
	/// Required for deserialization, which fills the properties after construction.
	/// </summary>
	public ModeratorSessionEvent() { }

	public ModeratorSessionEvent(Vendor Event)
	{
		ModeratorUserId = Event.ModeratorUserId;
		ModeratorUserName = Event.ModeratorUserName;
		ModeratorUserLogin = Event.ModeratorUserLogin;
		StartedAt = Event.StartedAt;
	}
}
