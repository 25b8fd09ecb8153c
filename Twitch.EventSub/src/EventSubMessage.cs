/*
 * Turns one JSON token into a message made of metadata plus a payload whose class depends on the
 * metadata's message type. TryParseMessage checks that the token is an object and reads its two
 * properties through TryGetProperty. It deserializes the metadata first, because its MessageType
 * chooses the payload class, then compares that type against each known value through IsEqual.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Twitch.EventSub.Models;

internal class EventSubMessage
{
    internal const string SessionWelcome = "session_welcome";

    internal const string SessionKeepalive = "session_keepalive";

    internal const string SessionReconnect = "session_reconnect";

    internal const string NotificationType = "notification";

    /// <summary>
    /// A message identifying a revoked subscription.
    /// </summary>
    internal const string RevocationType = "revocation";

    /// <summary>
    /// The metadata ("header") for the push notification.
    /// </summary>
    [JsonProperty("metadata")]
    public Metadata MessageMetadata { get; private set; }

    /// <summary>
    /// The payload ("body") for the push notification.
    /// </summary>
    [JsonProperty("payload")]
    public MessagePayload Payload { get; private set; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool TryParseMessage(
        JToken token,
        out EventSubMessage message
    )
    {
        JObject obj;
        JToken metadata = null,
            payload = null;
        string messageType;
        // The message is created before any check, so even on a false return the caller gets a
        // non-null object, possibly with metadata already filled.
        message = new EventSubMessage();
        if (GetTokenType(token) != JTokenType.Object)
            return false;
        obj = (JObject)token;
        if (!TryGetProperty(obj, Module.p<string>(1599760524), ref metadata))
            return false;
        message.MessageMetadata = metadata.ToObject<Metadata>();
        if (!TryGetProperty(obj, Module.s<string>(1334759615), ref payload))
            return false;
        messageType = message.MessageMetadata.MessageType;
        if (IsEqual(messageType, Module.o<string>(-1673656590)))
            message.Payload = payload.ToObject<WelcomePayload>();
        else if (IsEqual(messageType, Module.p<string>(-1753581141)))
            message.Payload = payload.ToObject<KeepalivePayload>();
        else if (IsEqual(messageType, Module.q<string>(894210159)))
            message.Payload = payload.ToObject<ReconnectPayload>();
        else if (IsEqual(messageType, Module.o<string>(1088955039)))
            message.Payload = payload.ToObject<NotificationPayload>();
        else if (IsEqual(messageType, Module.o<string>(-1076942037)))
            message.Payload = payload.ToObject<RevocationPayload>();
        // This is also reached when no type matched, so true can come with Payload left null.
        return true;
    }

    internal static JTokenType GetTokenType(JToken token)
    {
        return token.Type;
    }

    internal static bool TryGetProperty(JObject obj, string name, ref JToken value)
    {
        // An absent name returns false and leaves value null, which makes the caller stop.
        return obj.TryGetValue(name, out value);
    }

    internal static bool IsEqual(string left, string right)
    {
        // String equality here is ordinal and case-sensitive, and two nulls compare equal.
        return left == right;
    }
}
