/// <summary>
/// A payload with no fields, which EventSubMessage builds for one message type.
/// </summary>
public class EmptyPayload : PayloadBase
{
}
