/// <summary>
/// Message type that adds no members of its own to AnonymousMessage.
/// </summary>
public class ReservedPayload : AnonymousMessage
{
}
