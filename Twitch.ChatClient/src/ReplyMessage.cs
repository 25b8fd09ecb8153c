/*
 * Extends UserEventArgs with reply text and the id of the message it answers, both plain strings
 * serialized by Json.NET.
 */
using Twitch.Common.Models;
public class ReplyMessage : UserEventArgs
{
    private string _targetMessageId;
    private string _message;

    [Newtonsoft.Json.JsonProperty("targetMessageId")]
    public string TargetMessageId
    {
        get => _targetMessageId;
        set => _targetMessageId = value;
    }

    [Newtonsoft.Json.JsonProperty("message")]
    public string Message
    {
        get => _message;
        set => _message = value;
    }
}
