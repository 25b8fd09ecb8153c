/*
 * Plain data models serialized with Newtonsoft.Json: a text message paired with the id of a
 * message it targets, an integer duration, and event arguments that carry a MessageBody to event
 * handlers.
 */
using System;
using Newtonsoft.Json;

public class TargetedMessage : ApiModel
{
    private string _targetMessageId;
    [JsonProperty("targetMessageId")]
    public string TargetMessageId
    {
        get => _targetMessageId;
        set => _targetMessageId = value;
    }

    private string _message;
    [JsonProperty("message")]
    public string Message
    {
        get => _message;
        set => _message = value;
    }
}

public class DurationModel : ApiModel
{
    private int _duration;
    [JsonProperty("duration")]
    public int Duration
    {
        get => _duration;
        set => _duration = value;
    }
}

public class MessageEventArgs : EventArgs
{
    private readonly MessageBody _message;

    /// <summary>
    /// Leaves Message null, so handlers must allow for an empty payload.
    /// </summary>
    public MessageEventArgs()
    {
    }

    public MessageEventArgs(MessageBody b)
    {
        _message = b;
    }

    [JsonProperty("message")]
    public MessageBody Message
    {
        get => _message;
    }
}
