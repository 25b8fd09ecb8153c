using System;
using Newtonsoft.Json;

/// <summary>The chat message event data.</summary>
public class MessageEventArgs4 : EventArgs
{
    #region Private Fields
    /// <summary>
    /// Only the constructor that takes a message can fill this field. An instance built with the
    /// parameterless constructor keeps Message null for its whole lifetime.
    /// </summary>
    private readonly ChatMessage2 _message;
    #endregion 

    #region Constructors

    /// <summary>Initializes a new instance of the <see cref="MessageEventArgs4"/> class.</summary>
    public MessageEventArgs4()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="MessageEventArgs4"/> class.</summary>
    /// <param name="message">The message data to encapsulate.</param>
    public MessageEventArgs4(ChatMessage2 message) => _message = message;

    #endregion

    /// <summary>Gets the message object containing the data.</summary>
    /// <value>A reference to the encapsulated message object.</value>
    [JsonProperty("message")]
    public ChatMessage2 Message {
        // With no setter, Newtonsoft.Json cannot fill this property during deserialization, so
        // incoming "message" data is dropped.
        get { return _message; }
    }
}
