/*
 * Parses a websocket message JSON object into metadata and a payload. The payload's concrete class
 * is picked from the metadata's message type. The constructor checks the shape and deserializes
 * metadata first, because its MessageType drives the switch. It then converts the payload token
 * into the matching Payload subclass.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using Twitch.EventSub.Models;

/// <summary>
/// Empty base type, so the Payload property can hold any of the subclasses below.
/// </summary>
public class Payload { }

internal class EventSubMessage
{
    [JsonProperty("metadata")]
    public Metadata Metadata { get; set; }

    [JsonProperty("payload")]
    public Payload Payload { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EventSubMessage(JToken packet)
    {
        // Arrays and scalar tokens are rejected here, before the JObject cast below.
        if (packet.Type != JTokenType.Object)
            throw new ArgumentException("Invalid packet");

        JObject data = (JObject)packet;

        JToken? metadata = data.SelectToken("metadata");

        if (metadata is null)
            throw new ArgumentException("Metadata");
        else
            Metadata = metadata.ToObject<Metadata>()!;


        // Both sections are required, and a missing key throws ArgumentException naming the
        // section.
        JToken? payload = data.SelectToken("payload");

        if (payload is null)
            throw new ArgumentException("Payload");



        // Example: 'session_welcome' yields a WelcomePayload. An unlisted type leaves Payload
        // null, and the constructor still succeeds.
        switch (Metadata.MessageType)
        {
            case "session_reconnect":
                Payload = payload.ToObject<SessionPayload>()!;
                break;
            case "session_keepalive":
                Payload = payload.ToObject<KeepalivePayload>()!;
                break;
            case "session_welcome":
                Payload = payload.ToObject<WelcomePayload>()!;
                break;
            case "notification":
                Payload = payload.ToObject<NotificationPayload>()!;
                break;
        }
    }
}




public class WelcomePayload : Payload
{
    [JsonProperty("session")]
    public Session Session { get; set; }
}


public class NotificationPayload : Payload
{
    [JsonProperty("subscription")]
    public SubscriptionInfo2 Subscription { get; set; }

    /// <summary>
    /// The event body stays a raw JObject rather than a typed model.
    /// </summary>
    [JsonProperty("event")]
    public JObject Event { get; set; }
}


public class KeepalivePayload : Payload { }


/// <summary>
/// Used for session_reconnect messages, and carries the same session field as WelcomePayload.
/// </summary>
public class SessionPayload : Payload
{
    [JsonProperty("session")]
    public Session Session { get; set; }
}
