/// <summary>
/// JsonPayload subtype adding no members, for payloads without extra fields.
/// </summary>
public class EmptyPayload : JsonPayload
{
}
