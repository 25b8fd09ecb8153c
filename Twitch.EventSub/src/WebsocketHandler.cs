/*
 * Holds the JSON models for EventSub websocket messages and turns a raw message token into
 * metadata plus a typed payload. The EventSubMessage constructor rejects anything that is not an
 * object holding both a metadata and a payload token. It deserializes the metadata first, because
 * its message type decides which payload subclass to build. The payload classes share an empty
 * base type, and SessionInfo carries the session id, status, keepalive timeout and reconnect URL.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.EventSub.Models;

public class NameAttribute : Attribute
{
    public string Name { get; set; }
}

public class EmptyResult
{
}

internal class EventSubMessage
{
    [JsonProperty("metadata")] public Metadata Metadata { get; set; }

    [JsonProperty("payload")]
    public EventSubPayload Payload { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EventSubMessage(JToken token)
    {
        // The cast below needs an object, so any other token type fails here with an
        // ArgumentException instead of an invalid cast.
        if (token.Type != JTokenType.Object)
            throw new ArgumentException(Module.u<string>(-1516612663));

        var message = (JObject)token;
        // SelectToken returns null for a missing path, so a missing section throws here instead of
        // leaving Metadata or Payload null without notice.
        var metadataToken = message.SelectToken(Module.u<string>(1384549148));
        if (metadataToken == null)
            throw new ArgumentException(Module.q<string>(-79112028));

        var metadata = metadataToken;
        Metadata = metadata.ToObject<Metadata>();

        var payloadToken = message.SelectToken(Module.s<string>(1389222186));
        if (payloadToken == null)
            throw new ArgumentException(Module.q<string>(-1325305829));

        var payload = payloadToken;

        // The message type is compared with four fixed strings and the first match wins; any other
        // type leaves Payload null, so callers must handle that case.
        var messageType = Metadata.MessageType;
        if (messageType == Module.u<string>(74346970))
            Payload = payload.ToObject<SessionWelcomePayload>();
        else if (messageType == Module.q<string>(1303645792))
            Payload = payload.ToObject<SessionKeepalivePayload>();
        else if (messageType == Module.q<string>(340709846))
            Payload = payload.ToObject<SessionReconnectPayload>();
        else if (messageType == Module.p<string>(-38892070))
            Payload = payload.ToObject<NotificationPayload>();
    }
}

/// <summary>
/// The empty base lets Payload hold any of the four payload shapes, so consumers must check the
/// runtime type before reading fields.
/// </summary>
public class EventSubPayload
{
}

public class SessionWelcomePayload : EventSubPayload
{
    [JsonProperty("session")]
    public SessionInfo Session { get; set; }
}

public class NotificationPayload : EventSubPayload
{
    [JsonProperty("subscription")]
    public SubscriptionInfo Subscription { get; set; }

    /// <summary>
    /// The event body stays a raw JObject, so its fields are read later according to the
    /// subscription type.
    /// </summary>
    [JsonProperty("event")]
    public JObject Event { get; set; }
}

/// <summary>
/// A keepalive carries no fields; its message type is the only information it gives.
/// </summary>
public class SessionKeepalivePayload : EventSubPayload
{
}

public class SessionReconnectPayload : EventSubPayload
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
