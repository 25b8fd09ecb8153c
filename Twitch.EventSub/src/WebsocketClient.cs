/*
 * Builds a notification from a parsed JSON token by reading its metadata first, then choosing the
 * payload class from the metadata's message type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.EventSub.Models;

internal class EventSubNotification
{
    private Metadata _metadata;

    private EventSubPayload _payload;

    [JsonProperty("metadata")]
    public Metadata Metadata
    {
        get => _metadata;
        set => _metadata = value;
    }

    [JsonProperty("payload")]
    public EventSubPayload Payload
    {
        get => _payload;
        set => _payload = value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EventSubNotification(JToken data)
    {
        // Anything that is not a JSON object, such as an array or a plain value, is rejected
        // before the cast below.
        if (data.Type != JTokenType.Object)
        {
            throw new ArgumentException(Module.u<string>(152652204));
        }

        var jObject = (JObject) data;
        var metadataToken = jObject.SelectToken(Module.p<string>(39428863));
        if (metadataToken == null)
        {
            throw new ArgumentException(Module.s<string>(-801320390));
        }

        // Metadata is deserialized before the payload is looked up, because its message type
        // decides which payload class to use.
        Metadata = metadataToken.ToObject<Metadata>();

        var payloadToken = jObject.SelectToken(Module.r<string>(-135862709));
        // Both tokens must exist, and a missing metadata or payload token throws
        // ArgumentException.
        if (payloadToken == null)
        {
            throw new ArgumentException(Module.p<string>(-1594381109));
        }

        // The message type is compared against four strings, and a type that matches none of them
        // leaves Payload null instead of throwing.
        var messageType = Metadata.MessageType;
        if (messageType == Module.r<string>(-528553868))
        {
            Payload = payloadToken.ToObject<RevocationPayload>();
        }
        else if (messageType == Module.r<string>(-455833283))
        {
            Payload = payloadToken.ToObject<WelcomePayload>();
        }
        else if (messageType == Module.q<string>(1138703425))
        {
            Payload = payloadToken.ToObject<ReconnectPayload>();
        }
        else if (messageType == Module.p<string>(509740652))
        {
            Payload = payloadToken.ToObject<KeepalivePayload>();
        }
    }
}

/// <summary>
/// Base type for the payload classes that the notification constructor assigns to its Payload
/// property.
/// </summary>
public class EventSubPayload
{
    public EventSubPayload()
    {
    }
}
