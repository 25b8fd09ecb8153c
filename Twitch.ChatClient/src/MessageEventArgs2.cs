/*
 * Event arguments carrying one MessageBody, which is also exposed to JSON as "message".
 */
using Newtonsoft.Json;

using System;

public class MessageEventArgs2 : EventArgs
{
    private readonly MessageBody message;

    [JsonProperty("message")]
    public MessageBody Message { get { return message; } }

    /// <summary>
    /// Message stays null here, since the readonly field is set only by the other constructor.
    /// </summary>
    public MessageEventArgs2() { }
    public MessageEventArgs2(MessageBody body) { message = body; }
}
