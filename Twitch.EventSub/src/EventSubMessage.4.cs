/*
 * Parses one JSON message into a typed header and payload. The constructor requires a JSON object
 * and pulls two child tokens by path. It deserializes the first into Header, then uses
 * Header.MessageType to pick which payload class receives the second. A missing token raises
 * ArgumentException before any payload work, and a message type that matches none of the four
 * cases leaves Payload null.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.EventSub.Models;

internal class EventSubMessage
{
	private Twitch.EventSub.Models.Metadata _header;

	private MessagePayload _payload;

	[JsonProperty("metadata")]
	public Twitch.EventSub.Models.Metadata Header
	{
		get
		{
			return _header;
		}
		set
		{
			_header = value;
		}
	}

	[JsonProperty("payload")]
	public MessagePayload Payload
	{
		get
		{
			return _payload;
		}
		set
		{
			_payload = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public EventSubMessage(JToken token)
	{
		// Arrays, strings and other token kinds are rejected here, before the cast to JObject.
		if (GetTokenType(token) != JTokenType.Object)
		{
			throw CreateArgumentException(Module.s<string>(-1181677091));
		}
		JObject message = (JObject)token;
		JToken metadataToken = SelectRequiredToken(message, Module.p<string>(1663969624));
		if (metadataToken == null)
		{
			throw CreateArgumentException(Module.p<string>(1826499679));
		}
		Header = metadataToken.ToObject<Twitch.EventSub.Models.Metadata>();
		JToken payloadToken = SelectRequiredToken(message, Module.u<string>(-1431661656));
		if (payloadToken == null)
		{
			throw CreateArgumentException(Module.s<string>(-568294030));
		}
		// Header is set at this point; each comparison is exact and case-sensitive, and a null
		// type matches no case.
		string messageType = Header.MessageType;
		if (StringEquals(messageType, Module.s<string>(1455194256)))
		{
			Payload = payloadToken.ToObject<SessionPayload>();
		}
		else if (StringEquals(messageType, Module.q<string>(2092450385)))
		{
			Payload = payloadToken.ToObject<EmptyPayload>();
		}
		else if (StringEquals(messageType, Module.u<string>(1403224148)))
		{
			Payload = payloadToken.ToObject<ReconnectPayload>();
		}
		else if (StringEquals(messageType, Module.r<string>(531018306)))
		{
			Payload = payloadToken.ToObject<NotificationPayload>();
		}
	}

	internal static JTokenType GetTokenType(JToken token)
	{
		return token.Type;
	}

	internal static ArgumentException CreateArgumentException(string message)
	{
		return new ArgumentException(message);
	}

	/// <summary>
	/// Json.NET returns null when the path matches nothing, and the constructor's null checks rely
	/// on that.
	/// </summary>
	internal static JToken SelectRequiredToken(JToken token, string path)
	{
		return token.SelectToken(path);
	}

	internal static bool StringEquals(string left, string right)
	{
		return left == right;
	}
}
