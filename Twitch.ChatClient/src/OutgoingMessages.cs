/*
 * Two outgoing payloads built on PayloadBase and serialized by Json.NET. A reply carries the id of
 * the message it targets plus its own text, and a delay carries an integer duration.
 */
using Newtonsoft.Json;

public class ReplyPayload : PayloadBase
{
    private string targetMessageId;
    private string targetMessage;

    [JsonProperty("targetMessageId")]
    public string TargetMessageId
    {
        get { return targetMessageId; }
        set { targetMessageId = value; }
    }

    /// <summary>
    /// The text is stored in the targetMessage field and serialized under "message".
    /// </summary>
    [JsonProperty("message")]
    public string Message
    {
        get { return targetMessage; }
        set { targetMessage = value; }
    }
}

public class DelayPayload : PayloadBase
{
    private int duration;

    [JsonProperty("duration")]
    public int Duration
    {
        get { return duration; }
        set { duration = value; }
    }
}
