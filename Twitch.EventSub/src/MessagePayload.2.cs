/// <summary>
/// Empty base type that lets EventSubMessage hold any of its payload classes in one property.
/// </summary>
public class MessagePayload
{
}
