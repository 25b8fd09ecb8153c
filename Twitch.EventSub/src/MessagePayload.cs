/// <summary>
/// Empty base class, so every payload fits in EventSubMessage.Payload.
/// </summary>
public class MessagePayload { }
