/*
 * Builds a message from a parsed JSON token. It requires an object, reads the metadata child into
 * a Metadata model, and then picks a PayloadBase subtype for the payload child based on the
 * metadata's message type. A missing part makes the constructor throw ArgumentException. The
 * static helpers each wrap one Json.NET call or string comparison used by the constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

internal class EventSubMessage
{
    private Twitch.EventSub.Models.Metadata messageMetadata;
    [JsonProperty("metadata")]
    public Twitch.EventSub.Models.Metadata MessageMetadata
    {
        get
        {
            return messageMetadata;
        }
        set
        {
            messageMetadata = value;
        }
    }
    private PayloadBase payload;
    [JsonProperty("payload")]
    public PayloadBase Payload
    {
        get
        {
            return payload;
        }
        set
        {
            payload = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EventSubMessage(JToken token)
    {
        // A non-object token, such as an array or a plain value, is rejected here, before the cast
        // below would throw InvalidCastException.
        if (GetTokenType(token) != JTokenType.Object)
        {
            throw CreateArgumentException("");
        }

        JObject jObject = (JObject)token;

        JToken metadataToken = SelectToken(jObject, "");
        if (metadataToken == null)
        {
            throw CreateArgumentException("");
        }
        // Metadata is deserialized before the payload because its MessageType decides which
        // payload subtype gets built.
        MessageMetadata = metadataToken.ToObject<Twitch.EventSub.Models.Metadata>();

        JToken payloadToken = SelectToken(jObject, "");
        if (payloadToken == null)
        {
            throw CreateArgumentException("");
        }

        // A message type that matches no branch leaves Payload null instead of throwing.
        string messageType = MessageMetadata.MessageType;
        if (StringEquals(messageType, ""))
        {
            Payload = payloadToken.ToObject<WelcomePayload>();
        }
        else if (StringEquals(messageType, ""))
        {
            Payload = payloadToken.ToObject<EmptyPayload>();
        }
        else if (StringEquals(messageType, ""))
        {
            Payload = payloadToken.ToObject<ClientOptions>();
        }
        else if (StringEquals(messageType, ""))
        {
            Payload = payloadToken.ToObject<NotificationPayload>();
        }
    }

    internal static JTokenType GetTokenType(JToken a)
    {
        return a.Type;
    }

    internal static ArgumentException CreateArgumentException(string a)
    {
        return new ArgumentException(a);
    }

    internal static JToken SelectToken(JToken a, string b)
    {
        return a.SelectToken(b);
    }

    internal static bool StringEquals(string a, string b)
    {
        // Uses ordinal, case-sensitive equality, so a null message type matches only a null
        // argument.
        return a == b;
    }
}
