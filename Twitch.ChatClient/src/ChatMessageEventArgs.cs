/*
 * Event data that carries one ChatMessage2, set at construction and read through a getter only;
 * Json.NET names it "message".
 */
using System;

public class ChatMessageEventArgs : EventArgs
{
    #region Properties

    private readonly ChatMessage2 _message;

    [Newtonsoft.Json.JsonProperty("message")]
    public ChatMessage2 Message => _message;

    #endregion

    #region Constructor

    /// <summary>
    /// Leaves Message null, because only the other constructor assigns _message.
    /// </summary>
    public ChatMessageEventArgs() : base() { }

    public ChatMessageEventArgs(ChatMessage2 message) : base()
    {
        _message = message;
    }

    #endregion
   
}
