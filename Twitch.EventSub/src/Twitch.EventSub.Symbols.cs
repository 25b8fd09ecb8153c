/*
 * Turns one JSON message into an EventSubMessage holding a Metadata object and a Payload whose
 * concrete class depends on a string read from that metadata. The message's nested objects are
 * read by Newtonsoft.Json through the JsonProperty names on the payload, session, subscription and
 * transport classes. A separate family of SubscriptionBase subclasses describes outgoing
 * subscriptions. Each subclass constructor fills a Properties dictionary and may overwrite the
 * inherited Type and Version values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Twitch.EventSub.Models;

/// <summary>
/// Built only through its JToken constructor. Once that returns normally, Metadata is set and
/// Payload is either one of the five subclasses below or null.
/// </summary>
internal class EventSubMessage
{
    private Metadata _metadata;
    private Payload _payload;

    [JsonProperty("metadata")]
    public Metadata Metadata
    {
        get { return _metadata; }
        set { _metadata = value; }
    }

    [JsonProperty("payload")]
    public Payload Payload
    {
        get { return _payload; }
        set { _payload = value; }
    }

    /// <summary>
    /// Parsing order matters: the metadata must be read first, because its type string decides
    /// which payload class the payload token is converted into.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public EventSubMessage(JToken token)
    {
        // Any JSON array or primitive is rejected with an ArgumentException. A null token fails
        // earlier, with a NullReferenceException inside GetTokenType.
        if (GetTokenType(token) != JTokenType.Object) throw CreateArgumentException(Module.q<string>(1202617406));

        JObject jo = (JObject)token;
        // SelectToken returns null when the path matches nothing, so an absent section is reported
        // as an ArgumentException rather than left unset.
        JToken messageToken = SelectRequiredToken(jo, Module.r<string>(-315764220));
        if (messageToken == null) throw CreateArgumentException(Module.r<string>(1897337429));

        // Metadata is assigned before the payload section is checked. If the payload is missing,
        // the constructor still throws after this assignment.
        Metadata = messageToken.ToObject<Metadata>();
        JToken payloadToken = SelectRequiredToken(jo, Module.q<string>(954853070));

        if (payloadToken == null) throw CreateArgumentException(Module.u<string>(588557425));

        // The message type string comes from the metadata member with this name, as it stands.
        string type = Metadata._RoW4RhGC6A3R0BLlRrN4zkheeGj;

        // The comparison is ordinal and case-sensitive. When the type matches none of the five
        // values, no branch runs and Payload stays null without any exception, so callers must
        // handle a null Payload.
        if (AreEqual(type, Module.s<string>(1950224514)))
        {
            Payload = payloadToken.ToObject<WelcomePayload>();
            return;
        }
        else if (AreEqual(type, Module.p<string>(-927781850)))
        {
            Payload = payloadToken.ToObject<ReconnectPayload>();
            return;
        }
        else if (AreEqual(type, Module.u<string>(-427968552)))
        {
            Payload = payloadToken.ToObject<KeepalivePayload>();
            return;
        }
        else if (AreEqual(type, Module.q<string>(-1719129792)))
        {
            Payload = payloadToken.ToObject<RevocationPayload>();
            return;
        }
        else if (AreEqual(type, Module.r<string>(-1697704523)))
        {
            Payload = payloadToken.ToObject<NotificationPayload>();
            return;
        }
    }

    /// <summary>
    /// Reads token.Type without a null check, so a null token surfaces here.
    /// </summary>
    internal static JTokenType GetTokenType(JToken token)
    {
        return token.Type;
    }

    internal static ArgumentException CreateArgumentException(string message)
    {
        return new ArgumentException(message);
    }

    /// <summary>
    /// Despite its name, this returns null for a missing path instead of throwing. The constructor
    /// performs the required-ness check itself.
    /// </summary>
    internal static JToken SelectRequiredToken(JToken token, string path)
    {
        return token.SelectToken(path);
    }

    /// <summary>
    /// Uses string ==, so two nulls compare equal and a null never equals a non-null string.
    /// </summary>
    internal static bool AreEqual(string first, string second)
    {
        return first == second;
    }
}

/// <summary>
/// Empty base class that serves only as the static type of EventSubMessage.Payload. Consumers
/// downcast to the concrete subclass chosen by the metadata type.
/// </summary>
public class Payload
{
}

public class WelcomePayload : Payload
{
    private SessionInfo _session;

    [JsonProperty("session")]
    public SessionInfo Session
    {
        get { return _session; }
        set { _session = value; }
    }
}

public class NotificationPayload : Payload
{
    private Subscription _subscription;
    /// <summary>
    /// The event body is kept as a raw JObject, so each consumer parses its fields according to
    /// Subscription.Type.
    /// </summary>
    private JObject _event;

    [JsonProperty("subscription")]
    public Subscription Subscription
    {
        get { return _subscription; }
        set { _subscription = value; }
    }

    [JsonProperty("event")]
    public JObject Event
    {
        get { return _event; }
        set { _event = value; }
    }
}

/// <summary>
/// Has no members, so any content in its payload object is ignored during conversion.
/// </summary>
public class KeepalivePayload : Payload
{
}

public class ReconnectPayload : Payload
{
    private SessionInfo _session;

    [JsonProperty("session")]
    public SessionInfo Session
    {
        get { return _session; }
        set { _session = value; }
    }
}

public class RevocationPayload : Payload
{
    private Subscription _subscription;

    [JsonProperty("subscription")]
    public Subscription Subscription
    {
        get { return _subscription; }
        set { _subscription = value; }
    }
}

public class SessionInfo
{
    private string _id;
    private string _status;
    private DateTime _connectedAt;
    /// <summary>
    /// Nullable, so an absent or JSON-null timeout stays null rather than becoming 0.
    /// </summary>
    private int? _keepaliveTimeoutSeconds;
    private string _reconnectUrl;

    [JsonProperty("id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    [JsonProperty("status")]
    public string Status
    {
        get { return _status; }
        set { _status = value; }
    }

    /// <summary>
    /// A non-nullable DateTime. If the field is absent, the value remains default(DateTime).
    /// </summary>
    [JsonProperty("connected_at")]
    public DateTime ConnectedAt
    {
        get { return _connectedAt; }
        set { _connectedAt = value; }
    }

    [JsonProperty("keepalive_timeout_seconds")]
    public int? KeepaliveTimeoutSeconds
    {
        get { return _keepaliveTimeoutSeconds; }
        set { _keepaliveTimeoutSeconds = value; }
    }

    [JsonProperty("reconnect_url")]
    public string ReconnectUrl
    {
        get { return _reconnectUrl; }
        set { _reconnectUrl = value; }
    }
}

public class Subscription
{
    private string _id;
    private string _status;
    private string _type;
    private string _version;
    private int _cost;
    private Transport _transport;
    private DateTime _createdAt;

    [JsonProperty("id")]
    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    [JsonProperty("status")]
    public string Status
    {
        get { return _status; }
        set { _status = value; }
    }

    [JsonProperty("type")]
    public string Type
    {
        get { return _type; }
        set { _type = value; }
    }

    [JsonProperty("version")]
    public string Version
    {
        get { return _version; }
        set { _version = value; }
    }

    [JsonProperty("cost")]
    public int Cost
    {
        get { return _cost; }
        set { _cost = value; }
    }

    /// <summary>
    /// Starts as an empty dictionary, so a message without a "condition" field leaves Condition
    /// empty rather than null.
    /// </summary>
    private Dictionary<string, string> _condition = new Dictionary<string, string>();

    [JsonProperty("condition")]
    public Dictionary<string, string> Condition
    {
        get { return _condition; }
        set { _condition = value; }
    }

    [JsonProperty("transport")]
    public Transport Transport
    {
        get { return _transport; }
        set { _transport = value; }
    }

    [JsonProperty("created_at")]
    public DateTime CreatedAt
    {
        get { return _createdAt; }
        set { _createdAt = value; }
    }
}

public class Transport
{
    private string _method;
    private string _sessionId;

    [JsonProperty("method")]
    public string Method
    {
        get { return _method; }
        set { _method = value; }
    }

    [JsonProperty("session_id")]
    public string SessionId
    {
        get { return _sessionId; }
        set { _sessionId = value; }
    }
}

/// <summary>
/// Describes a subscription to be requested. Type and Version have protected setters, so only
/// subclass constructors can change them after construction.
/// </summary>
public class SubscriptionBase
{
    private string _type;

    public string Id { get; set; }

    public string Type
    {
        get { return _type; }
        protected set { _type = value; }
    }

    /// <summary>
    /// Default version used by every subclass that does not assign Version; in this file,
    /// VersionedSubscription and PairedSubscription overwrite it.
    /// </summary>
    private string _version = Module.r<string>(-1872685859);
    public string Version
    {
        get { return _version; }
        protected set { _version = value; }
    }

    /// <summary>
    /// The field is readonly and exposed without a setter, so callers can add or remove entries but
    /// cannot replace the dictionary.
    /// </summary>
    private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

    public Dictionary<string, string> Properties
    {
        get { return _properties; }
    }

    /// <summary>
    /// Every new subscription starts disabled until a caller sets this.
    /// </summary>
    public bool IsEnabled { get; set; } = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SubscriptionBase() { }
}

/// <summary>
/// Adds exactly one entry whose key comes from the Module lookup. Base constructors run first, so
/// derived classes see this entry already present.
/// </summary>
public class ParameterizedSubscription : SubscriptionBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ParameterizedSubscription(string lobbySpace)
    {
        Properties.Add(Module.q<string>(521265482), lobbySpace);
    }
}

/// <summary>
/// Adds two entries in order. Dictionary.Add throws if the two looked-up keys are equal, so they
/// must differ.
/// </summary>
public class PairedConditionSubscription : SubscriptionBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PairedConditionSubscription(string lobbySpace, string callback)
    {
        Properties.Add(Module.p<string>(-1639644618), lobbySpace);
        Properties.Add(Module.p<string>(-1070293744), callback);
    }
}

/// <summary>
/// The base constructor stores lobbySpace first; this constructor then sets both Type and a Version
/// that replaces the inherited default.
/// </summary>
public class VersionedSubscription : ParameterizedSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public VersionedSubscription(string lobbySpace) : base(lobbySpace)
    {
        Type = Module.q<string>(-1770554626);
        Version = Module.p<string>(1029724645);
    }
}

/// <summary>
/// Sets only Type, so Version keeps the SubscriptionBase default.
/// </summary>
public class TypeSubscription : ParameterizedSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TypeSubscription(string lobbySpace) : base(lobbySpace) 
    {
        Type = Module.p<string>(-619431842);
    }
}

public class AlternateTypeSubscription : ParameterizedSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AlternateTypeSubscription(string lobbySpace) : base(lobbySpace) 
    {
        Type = Module.u<string>(-900771332);
    }
}

public class SingleTypeSubscription : ParameterizedSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SingleTypeSubscription(string lobbySpace) : base(lobbySpace)
    {
        Type = Module.q<string>(-1052974035);
    }
}

/// <summary>
/// Derives directly from SubscriptionBase, so Properties holds exactly one entry, built from id
/// instead of lobbySpace.
/// </summary>
public class KeyedSubscription : SubscriptionBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public KeyedSubscription(string id)
    {
        Type = Module.s<string>(77925033);
        Properties.Add(Module.p<string>(1445016632), id);
    }
}

/// <summary>
/// Inherits the two-entry Properties from PairedConditionSubscription, then overwrites both Type
/// and the default Version.
/// </summary>
public class PairedSubscription : PairedConditionSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PairedSubscription(string lobbySpace, string callback) : base(lobbySpace, callback)
    {
        Type = Module.s<string>(1014289360);
        Version = Module.s<string>(-406608530);
    }
}

/// <summary>
/// Like the other single-parameter subclasses, it sets only Type and leaves Version at its default.
/// </summary>
public class SimpleSubscription : ParameterizedSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public SimpleSubscription(string lobbySpace) : base(lobbySpace)
    {
        Type = Module.s<string>(-1988874550);
    }
}

public class BasicSubscription : ParameterizedSubscription
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BasicSubscription(string lobbySpace) : base(lobbySpace)
    {
        Type = Module.q<string>(-1300738371);
    }
}
