/*
 * Event data wrapping one chat message that can't be changed after construction and is serialized
 * by Json.NET under the key "message".
 */
using Newtonsoft.Json;
using System;

public class MessageEventArgs2 : EventArgs
{
    private readonly ChatMessage2 message;

    [JsonProperty("message")]
    public ChatMessage2 Message
    {
        get { return message; }
    }

    /// <summary>
    /// Leaves Message null.
    /// </summary>
    public MessageEventArgs2()
    {
    }

    public MessageEventArgs2(ChatMessage2 chatMessage)
    {
        message = chatMessage;
    }
}
