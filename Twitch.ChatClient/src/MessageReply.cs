/*
 * Mutable model pairing reply text with the ID of the message it answers, serialized under the
 * keys targetMessageId and message.
 */
using Newtonsoft.Json;

public class MessageReply : ModelBase
{
    private string _TargetMessageId;
    private string _Message;

    [JsonProperty("targetMessageId")]
    public string TargetMessageId
    {
        get { return _TargetMessageId; }
        set { _TargetMessageId = value; }
    }

    [JsonProperty("message")]
    public string Message
    {
        get { return _Message; }
        set { _Message = value; }
    }
}
