/*
 * Defines the models for EventSub WebSocket messages and builds them from parsed JSON. A message
 * holds metadata and a payload. The constructor reads the metadata first because its message type
 * decides which payload subclass the payload JSON becomes. Welcome and reconnect payloads carry
 * session details.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.EventSub.Models;

public class LabelAttribute : Attribute
{
	public string Label { get; set; }
}

public class EmptyModel
{
}

internal class WebSocketSubscription
{
	[JsonProperty("metadata")]
	public Metadata MessageMetadata { get; set; }
	[JsonProperty("payload")]
	public MessagePayload Payload { get; set; }

	/// <summary>
	/// Throws ArgumentException when the token is not a JSON object or lacks a metadata or payload
	/// member.
	/// </summary>
	public WebSocketSubscription(JToken token)
	{
		if (token.Type != JTokenType.Object)
			throw new ArgumentException("Message is not a json object");

		var json = (JObject)token;
		var metadataToken = json.SelectToken("metadata");
		if (metadataToken == null)
			throw new ArgumentException("Message has no metadata");
		MessageMetadata = metadataToken.ToObject<Metadata>();

		var payloadToken = json.SelectToken("payload");
		if (payloadToken == null)
			throw new ArgumentException("Message has no payload");

		// For example, a message type of "session_reconnect" produces a ReconnectPayload. A type
		// not matched here leaves Payload null.
		var messageType = MessageMetadata.MessageType;
		if (messageType == "session_welcome")
			Payload = payloadToken.ToObject<WelcomePayload>();
		else if (messageType == "session_keepalive")
			Payload = payloadToken.ToObject<KeepalivePayload>();
		else if (messageType == "session_reconnect")
			Payload = payloadToken.ToObject<ReconnectPayload>();
		else if (messageType == "notification")
			Payload = payloadToken.ToObject<NotificationPayload>();
	}
}

/// <summary>
/// Base type with no members. Callers must cast Payload to a subclass to reach its fields.
/// </summary>
public class MessagePayload
{

}

public class NotificationPayload : MessagePayload
{
	[JsonProperty("subscription")]
	public SubscriptionInfo Subscription { get; set; }
	/// <summary>
	/// The event body is kept as a raw JObject, so callers can convert it to whichever model fits.
	/// </summary>
	[JsonProperty("event")]
	public JObject Event { get; set; }
}

public class WelcomePayload : MessagePayload
{
	[JsonProperty("session")]
	public SessionInfo Session { get; set; }
}

public class KeepalivePayload : MessagePayload
{
}

public class ReconnectPayload : MessagePayload
{
	[JsonProperty("session")]
	public SessionInfo Session { get; set; }
}

public class SessionInfo
{
	[JsonProperty("id")]
	public string Id { get; set; }
	[JsonProperty("status")]
	public string Status { get; set; }
	[JsonProperty("connected_at")]
	public DateTime ConnectedAt { get; set; }
	[JsonProperty("keepalive_timeout_seconds")]
	public int KeepaliveTimeoutSeconds { get; set; }
	[JsonProperty("reconnect_url")]
	public string ReconnectUrl { get; set; }
}
