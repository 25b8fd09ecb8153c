using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.EventSub.Models;

/// <summary>
/// Parse events from the websocket into an enveloped payload.
/// </summary>
internal class EventSubMessage
{
    /// <summary>
    /// These match the metadata message_type values that select a payload class in TryParse.
    /// </summary>
    internal const string SessionWelcomeType = "session_welcome";
    internal const string SessionKeepaliveType = "session_keepalive";
    internal const string SessionReconnectType = "session_reconnect";
    internal const string NotificationType = "notification";
    internal const string RevocationType = "revocation";

    private Metadata _metadata;

    private MessagePayload _payload;

    /// <summary>
    /// EventSub Message Metadata
    /// </summary>
    [JsonProperty("metadata")]
    public Metadata Metadata { get => _metadata; private set => _metadata = value; }

    /// <summary>
    /// EventSub Message Payload
    /// </summary>
    [JsonProperty("payload")]
    public MessagePayload Payload { get => _payload; private set => _payload = value; }


    /// <summary>
    /// Parse the raw JSON payload into a structured payload
    /// </summary>
    /// <param name="token">Raw json packet from EventSub</param>
    /// <param name="message">Parsed result from token</param>
    /// <returns>True if the json packet was successfully parsed into a message, otherwise false.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool TryParse(JToken token, out EventSubMessage message)
    {
        JObject obj;
        JToken metadataToken = null, payloadToken = null;
        string messageType;
        // The message is created before any check, so even when this returns false the out value
        // is a non-null EventSubMessage. Its Metadata and Payload may be null.
        message = new EventSubMessage();
        // Any non-object token (array, string, null token) fails here before any cast, so the cast
        // below cannot throw for those inputs.
        if (GetTokenType(token) != JTokenType.Object)
            return false;
        obj = (JObject)token;
        // A missing property fails the parse. A property that is present but holds JSON null still
        // passes and is converted below.
        if (!TryGetProperty(obj, Module.s<string>(2035929622), ref metadataToken))
            return false;
        // Metadata is converted before the payload property is looked up. A message with metadata
        // but no payload therefore returns false even though Metadata is already filled in.
        message.Metadata = metadataToken.ToObject<Metadata>();
        if (!TryGetProperty(obj, Module.q<string>(1710996547), ref payloadToken))
            return false;
        // Dispatch relies on Metadata having been read first. A metadata object without a message
        // type gives null here, and null matches none of the type strings.
        messageType = message.Metadata.MessageType;
        // Only the five known message types get a payload. Any other type still returns true, with
        // Payload left null, so callers must check Payload before using it.
        if (AreEqual(messageType, Module.o<string>(1487424931)))
            message.Payload = payloadToken.ToObject<WelcomePayload>();
        else if (AreEqual(messageType, Module.o<string>(-2067516070)))
            message.Payload = payloadToken.ToObject<KeepalivePayload>();
        else if (AreEqual(messageType, Module.r<string>(94542005)))
            message.Payload = payloadToken.ToObject<ReconnectPayload>();
        else if (AreEqual(messageType, Module.r<string>(788338355)))
            message.Payload = payloadToken.ToObject<NotificationPayload>();
        else if (AreEqual(messageType, Module.o<string>(2138103242)))
            message.Payload = payloadToken.ToObject<RevocationPayload>();
        return true;
    }

    /// <summary>
    /// These small wrappers keep the token, property and string checks in one place so TryParse
    /// reads as a sequence of steps.
    /// </summary>
    internal static JTokenType GetTokenType(JToken token)
    {
        return token.Type;
    }

    /// <summary>
    /// The value is passed by ref so the caller's variable receives the found token, or null when
    /// the property is missing.
    /// </summary>
    internal static bool TryGetProperty(JObject obj, string name, ref JToken value)
    {
        return obj.TryGetValue(name, out value);
    }

    /// <summary>
    /// This is ordinal, case-sensitive equality, and two nulls compare equal. Message type matching
    /// is therefore exact.
    /// </summary>
    internal static bool AreEqual(string left, string right)
    {
        return left == right;
    }
}

/// <summary>
/// Base type of the message payloads.
/// </summary>
public class MessagePayload
{
}

/// <summary>
/// Session Welcome payload type - registers the initial session.
/// </summary>
public class WelcomePayload : MessagePayload
{
    private SessionId _session;

    /// <summary>
    /// Session
    /// </summary>
    [JsonProperty("session")]
    public SessionId Session { get => _session; set => _session = value; }
}

/// <summary>
/// Keep-alive message - register the websocket as still in service.
/// </summary>
public class KeepalivePayload : MessagePayload
{
}

/// <summary>
/// Notification packet subscription info.
/// </summary>
public class NotificationPayload : MessagePayload
{
    private SubscriptionInfo _subscription;
    /// <summary>
    /// The event body is kept as raw JSON because its shape depends on the subscription type.
    /// Consumers convert it once they know that type.
    /// </summary>
    private JObject _event;

    /// <summary>
    /// Subscription info.
    /// </summary>
    [JsonProperty("subscription")]
    public SubscriptionInfo Subscription { get => _subscription; set => _subscription = value; }

    /// <summary>
    /// Event data.
    /// </summary>
    [JsonProperty("event")]
    public JObject Event { get => _event; set => _event = value; }
}

/// <summary>
/// Reconnect packet - carries the session to reconnect.
/// </summary>
public class ReconnectPayload : MessagePayload
{
    private SessionId _session;

    /// <summary>
    /// Session
    /// </summary>
    [JsonProperty("session")]
    public SessionId Session { get => _session; set => _session = value; }
}

/// <summary>
/// Revocation packet - cancels a subscription.
/// </summary>
public class RevocationPayload : MessagePayload
{
    private SubscriptionInfo _subscription;

    /// <summary>
    /// Subscription info/status and transport.
    /// </summary>
    [JsonProperty("subscription")]
    public SubscriptionInfo Subscription { get => _subscription; set => _subscription = value; }
}

/// <summary>
/// Session information.
/// </summary>
public class SessionId
{
    private string _id;
    private string _status;
    /// <summary>
    /// This is non-nullable, so a missing "connected_at" leaves DateTime.MinValue.
    /// </summary>
    private DateTime _connectedAt;
    /// <summary>
    /// This is nullable so a missing keepalive timeout stays distinguishable from a timeout of
    /// zero.
    /// </summary>
    private int? _keepaliveTimeoutSeconds;
    private string _reconnectUrl;

    /// <summary>
    /// Get the session ID.
    /// </summary>
    [JsonProperty("id")]
    public string Id { get => _id; set => _id = value; }

    /// <summary>
    /// Get the session status.
    /// </summary>
    [JsonProperty("status")]
    public string Status { get => _status; set => _status = value; }

    /// <summary>
    /// Get when the session opened.
    /// </summary>
    [JsonProperty("connected_at")]
    public DateTime ConnectedAt { get => _connectedAt; set => _connectedAt = value; }

    /// <summary>
    /// Get the keepalive timeout (or null if not keepalive)
    /// </summary>
    [JsonProperty("keepalive_timeout_seconds")]
    public int? KeepaliveTimeoutSeconds { get => _keepaliveTimeoutSeconds; set => _keepaliveTimeoutSeconds = value; }

    /// <summary>
    /// Get the reconnect url (or null if the session isn't performing a reconnect)
    /// </summary>
    [JsonProperty("reconnect_url")]
    public string ReconnectUrl { get => _reconnectUrl; set => _reconnectUrl = value; }
}

/// <summary>
/// Subscribed event info.
/// </summary>
public class SubscriptionInfo
{
    private string _id;
    private string _status;
    private string _type;
    private string _version;
    /// <summary>
    /// Cost is a non-nullable int, so a missing "cost" reads as 0.
    /// </summary>
    private int _cost;
    private TransportInfo _transport;
    /// <summary>
    /// A missing "created_at" leaves DateTime.MinValue, not null.
    /// </summary>
    private DateTime _createdAt;
    /// <summary>
    /// Condition starts as an empty dictionary so a subscription built in code can add entries at
    /// once. If the JSON carries "condition": null, the deserializer may replace it with null.
    /// </summary>
    private Dictionary<string, string> _condition = new Dictionary<string, string>();

    /// <summary>
    /// Subscription ID.
    /// </summary>
    [JsonProperty("id")]
    public string Id { get => _id; set => _id = value; }

    /// <summary>
    /// Subscription status.
    /// </summary>
    [JsonProperty("status")]
    public string Status { get => _status; set => _status = value; }

    /// <summary>
    /// The type of the event.
    /// </summary>
    [JsonProperty("type")]
    public string Type { get => _type; set => _type = value; }

    /// <summary>
    /// The version of the subscription packet.
    /// </summary>
    [JsonProperty("version")]
    public string Version { get => _version; set => _version = value; }

    /// <summary>
    /// Cost of the subscription.
    /// </summary>
    [JsonProperty("cost")]
    public int Cost { get => _cost; set => _cost = value; }

    /// <summary>
    /// Conditions for receiving the subscription.
    /// </summary>
    [JsonProperty("condition")]
    public Dictionary<string, string> Condition { get => _condition; set => _condition = value; }

    /// <summary>
    /// The transport mechanism of the subscription.
    /// </summary>
    [JsonProperty("transport")]
    public TransportInfo TransportDetails { get => _transport; set => _transport = value; }


    /// <summary>
    /// Date the subscription was created.
    /// </summary>
    [JsonProperty("created_at")]
    public DateTime CreatedAt { get => _createdAt; set => _createdAt = value; }
}

/// <summary>
/// Connection transport mechanism for the subscription.
/// </summary>
public class TransportInfo
{
    private string _method;
    private string _sessionId;

    /// <summary>
    /// Get the subscription method (e.g. Websocket).
    /// </summary>
    [JsonProperty("method")]
    public string Method { get => _method; set => _method = value; }

    /// <summary>
    /// Get the websocket session ID associated with the subscription.
    /// </summary>
    [JsonProperty("session_id")]
    public string SessionId { get => _sessionId; set => _sessionId = value; }
}

/// <summary>
/// Base entry with a title, a detail and a set of values.
/// </summary>
public class EntryBase
{
    private string _id;
    private string _title;
    private bool _isActive;

    /// <summary>
    /// Identifier of the entry.
    /// </summary>
    public string Id { get => _id; set => _id = value; }

    /// <summary>
    /// Title of the entry.
    /// </summary>
    public string Title { get => _title; protected set => _title = value; }

    /// <summary>
    /// Detail of the entry.
    /// </summary>
    public string Detail { get => _detail; protected set => _detail = value; }

    /// <summary>
    /// Values of the entry.
    /// </summary>
    public Dictionary<string, string> Values => _values;

    /// <summary>
    /// Active flag of the entry.
    /// </summary>
    public bool IsActive { get => _isActive; set => _isActive = value; }

    /// <summary>
    /// Every entry starts with this default detail. Only the titled subclasses overwrite it.
    /// </summary>
    private string _detail = Module.o<string>(-732653954);
    /// <summary>
    /// The dictionary is readonly and exposed without a setter, so subclasses fill it in their
    /// constructors instead of replacing it.
    /// </summary>
    private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

    /// <summary>
    /// Create an entry.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public EntryBase()
    {
    }
}

/// <summary>
/// Entry holding one keyed value.
/// </summary>
public class KeyedEntry : EntryBase
{
    /// <summary>
    /// Create a keyed entry.
    /// </summary>
    /// <param name="value">The value to store.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public KeyedEntry(string value)
    {
        // Add throws on a duplicate key. Because this runs once per construction on a fresh
        // dictionary, it cannot collide.
        Values.Add(Module.p<string>(-1513387101), value);
    }
}

/// <summary>
/// Entry holding two keyed values.
/// </summary>
public class PairedEntry : EntryBase
{
    /// <summary>
    /// Create a paired entry.
    /// </summary>
    /// <param name="first">The first value.</param>
    /// <param name="second">The second value.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PairedEntry(string first, string second)
    {
        // The two keys must differ, or the second Add would throw ArgumentException during
        // construction.
        Values.Add(Module.s<string>(-1485024595), first);
        Values.Add(Module.o<string>(713893142), second);
    }
}

/// <summary>
/// Keyed entry with a title and a detail.
/// </summary>
public class TitledEntry : KeyedEntry
{
    /// <summary>
    /// Create a titled entry.
    /// </summary>
    /// <param name="value">The value to store.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TitledEntry(string value) : base(value)
    {
        // This runs after the base constructor, so the value is already stored when the title and
        // detail are set.
        Title = Module.p<string>(1697243783);
        Detail = Module.q<string>(-1911418982);
    }
}

/// <summary>
/// Paired entry with a title and a detail.
/// </summary>
public class TitledPairEntry : PairedEntry
{
    /// <summary>
    /// Create a titled paired entry.
    /// </summary>
    /// <param name="first">The first value.</param>
    /// <param name="second">The second value.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TitledPairEntry(string first, string second) : base(first, second)
    {
        Title = Module.p<string>(-73209882);
        // This uses the same detail key as TitledEntry, so both titled kinds share one detail
        // text.
        Detail = Module.q<string>(-1911418982);
    }
}

/// <summary>
/// Keyed entry with a title.
/// </summary>
public class LabeledEntry : KeyedEntry
{
    /// <summary>
    /// Create a labeled entry.
    /// </summary>
    /// <param name="value">The value to store.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LabeledEntry(string value) : base(value)
    {
        Title = Module.s<string>(763714149);
    }
}

/// <summary>
/// Keyed entry with a title.
/// </summary>
public class SummarizedEntry : KeyedEntry
{
    /// <summary>
    /// Create a summarized entry.
    /// </summary>
    /// <param name="value">The value to store.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SummarizedEntry(string value) : base(value)
    {
        Title = Module.s<string>(-821584813);
    }
}

/// <summary>
/// Keyed entry with a title.
/// </summary>
public class PrimaryEntry : KeyedEntry
{
    /// <summary>
    /// Create a primary entry.
    /// </summary>
    /// <param name="value">The value to store.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PrimaryEntry(string value) : base(value)
    {
        Title = Module.p<string>(-1699714500);
    }
}

/// <summary>
/// Keyed entry with a title.
/// </summary>
public class DescribedEntry : KeyedEntry
{
    /// <summary>
    /// Create a described entry.
    /// </summary>
    /// <param name="value">The value to store.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DescribedEntry(string value) : base(value)
    {
        Title = Module.o<string>(-1718387205);
    }
}
