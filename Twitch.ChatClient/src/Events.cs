using System;
using Newtonsoft.Json;

/// <summary>
/// Event naming a user and a channel
/// </summary>
public class UserChannelEventArgs : EventArgs
{
    /// <summary>
    /// The user
    /// </summary>
    [JsonProperty("user")] public Envelope User { get; set; }

    /// <summary>
    /// The channel
    /// </summary>
    [JsonProperty("channel")] public string Channel { get; set; }
}

/// <summary>
/// Reply to another message
/// </summary>
public class ReplyMessage : IMessage
{
    /// <summary>
    /// The id of the message being replied to
    /// </summary>
    [JsonProperty("targetMessageId")] public string TargetMessageId { get; set; }

    /// <summary>
    /// The text of the reply
    /// </summary>
    [JsonProperty("message")] public string Message { get; set; }
}

/// <summary>
/// Timeout Event
/// </summary>
public class Timeout : IMessage
{
    /// <summary>
    /// The duration of the timeout
    /// </summary>
    [JsonProperty("duration")] public int Duration { get; set; }
}

/// <summary>
/// Display Message Event
/// </summary>
public class MessageEventArgs3 : EventArgs
{
    /// <summary>
    /// The message
    /// </summary>
    [JsonProperty("message")] public ChatMessage Message { get; }

    /// <inheritdoc />
    public MessageEventArgs3()
    {
    }

    /// <inheritdoc />
    public MessageEventArgs3(ChatMessage message)
    {
        // Message has no setter, so this constructor is the only place it can be assigned, and it
        // cannot change afterwards. Null is stored as given, with no check. When Newtonsoft.Json
        // reads this type, it calls the public parameterless constructor, and it cannot write a
        // get-only property. So an instance read from JSON keeps Message as null, and only
        // instances built through this constructor carry a message.
        Message = message;
    }
}

/// <summary>
/// Named image asset
/// </summary>
[Serializable]
public class MediaAsset
{
    /// <summary>
    /// The name of the asset
    /// </summary>
    [JsonProperty("name")] public string Name { get; set; }

    /// <summary>
    /// The image URL of the asset
    /// </summary>
    [JsonProperty("imageUrl")] public string ImageUrl { get; set; }

    /// <summary>
    /// The type of asset this is
    /// </summary>
    [JsonProperty("type")] public string Type { get; set; }
}
