/// <summary>
/// Member-less payload that EventSubMessage uses for one message type, so Json.NET drops any
/// payload fields.
/// </summary>
public class EmptyPayload : MessagePayload
{
}
