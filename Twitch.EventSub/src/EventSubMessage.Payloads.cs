/*
 * Turns one EventSub JSON message into a Metadata object and a payload object whose type depends
 * on the message. The constructor requires a JSON object with both "metadata" and "payload". It
 * reads message_type from the deserialized metadata and picks the matching MessagePayload
 * subclass. A message_type outside the five handled values leaves Payload null. The payload
 * classes bind JSON property names through JsonProperty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using Twitch.EventSub.Models;

public class TagAttribute : Attribute
{
    private string label_;
    public string Label { get { return label_; } set { label_ = value; } }
}

public class EmptyPayload
{
}

internal class EventSubMessage
{
    private Metadata metadata_;
    private MessagePayload payload_;
    [JsonProperty("metadata")]
    public Metadata MessageMetadata { get { return metadata_; } set { metadata_ = value; } }
    [JsonProperty("payload")]
    public MessagePayload Payload { get { return payload_; } set { payload_ = value; } }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EventSubMessage(JToken json)
    {
        // The type check comes before the cast to JObject, so a non-object token yields an
        // ArgumentException instead of a cast failure.
        if (json.Type != JTokenType.Object)
            throw new System.ArgumentException("JSON is not an object");
        JObject jsonSearch = (JObject)json;
        // first search
        JToken token = jsonSearch.SelectToken("metadata");
        // SelectToken returns null for an absent path, so each missing section throws
        // ArgumentException.
        if (token == null)
            throw new System.ArgumentException("JSON missing json.metadata");
        // Metadata is deserialized before the switch because message_type is read from it.
        metadata_ = token.ToObject<Metadata>();
        JToken p = jsonSearch.SelectToken("payload");
        if (p == null)
            throw new System.ArgumentException("JSON missing json.payload");
        // decide on search
        string message_type = MessageMetadata.message_type;
        // For example, "session_keepalive" yields a MessagePayloadKeepalive, while any unlisted
        // value matches no case and leaves Payload unset.
        switch (message_type)
        {
            case "session_welcome":
                Payload = p.ToObject<WelcomePayload>();
                break;
            case "session_keepalive":
                Payload = p.ToObject<MessagePayloadKeepalive>();
                break;
            case "notification":
                Payload = p.ToObject<NotificationPayload>();
                break;
            case "session_reconnect":
                Payload = p.ToObject<ReconnectPayload>();
                break;
            case "revocation":
                Payload = p.ToObject<RevocationPayload>();
                break;
        }
    }
}
public class MessagePayload
{
}

public class MessagePayloadKeepalive : MessagePayload
{
}

/// <summary>
/// Shares the "session" shape with WelcomePayload.
/// </summary>
public class ReconnectPayload : MessagePayload
{
    private SessionInfo session_;
    [JsonProperty("session")]
    public SessionInfo Session { get { return session_; } set { session_ = value; } }
}

public class NotificationPayload : MessagePayload
{
    private SubscriptionInfo subscription_;
    /// <summary>
    /// The event body is kept as an untyped JObject, so consumers read its fields by name.
    /// </summary>
    private JObject event_;
    [JsonProperty("subscription")]
    public SubscriptionInfo Subscription { get {  return subscription_; } set { subscription_ = value; } }

    [JsonProperty("event")]
    public JObject Event { get { return event_; } set { event_ = value; } }
}

public class WelcomePayload : MessagePayload
{
    private SessionInfo session_;

    [JsonProperty("session")]
    public SessionInfo Session { get { return session_; } set { session_ = value; } }
}
