/*
 * Carries event arguments that name a source broadcaster and a target broadcaster, each by ID,
 * login and name, plus a viewer count.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class RaidEvent : EventArgs
{
	[JsonProperty("from_broadcaster_user_id")]
	public string FromBroadcasterUserId { get; set; }

	[JsonProperty("from_broadcaster_user_login")]
	public string FromBroadcasterUserLogin { get; set; }

	[JsonProperty("from_broadcaster_user_name")]
	public string FromBroadcasterUserName { get; set; }

	[JsonProperty("to_broadcaster_user_id")]
	public string ToBroadcasterUserId { get; set; }

	[JsonProperty("to_broadcaster_user_login")]
	public string ToBroadcasterUserLogin { get; set; }

	[JsonProperty("to_broadcaster_user_name")]
	public string ToBroadcasterUserName { get; set; }

	/// <summary>
	/// When the object is deserialized and the viewers key is missing, Viewers stays at 0.
	/// </summary>
	[JsonProperty("viewers")]
	public int Viewers { get; set; }

	/// <summary>
	/// This parameterless constructor lets Newtonsoft.Json create the object and then set each
	/// property from its JSON key.
	/// </summary>
	public RaidEvent() { }

	/// <summary>
	/// Copies all seven values one to one from the ErrorReport without checks, so null strings stay
	/// null.
	/// </summary>
	public RaidEvent(ErrorReport Event)
	{
		FromBroadcasterUserId = Event.FromBroadcasterUserId;
		FromBroadcasterUserLogin = Event.FromBroadcasterUserLogin;
		FromBroadcasterUserName = Event.FromBroadcasterUserName;
		ToBroadcasterUserId = Event.ToBroadcasterUserId;
		ToBroadcasterUserLogin = Event.ToBroadcasterUserLogin;
		ToBroadcasterUserName = Event.ToBroadcasterUserName;
		Viewers = Event.Viewers;
	}
}
