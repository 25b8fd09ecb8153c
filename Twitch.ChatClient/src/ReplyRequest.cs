/*
 * JSON request model pairing reply text with the id of the message being answered.
 */
using Newtonsoft.Json;

public class ReplyRequest : BaseModel
{
    private string targetMessageId;
    private string message;

    /// <summary>
    /// Under "targetMessageId" goes the id of the message that the reply text below answers.
    /// </summary>
    [JsonProperty("targetMessageId")]
    public string TargetMessageId { get { return targetMessageId; } set { targetMessageId = value; } }
    [JsonProperty("message")]
    public string Message { get { return message; } set { message = value; } }
}
