/// <summary>
/// JsonPayload subtype adding no members, for notices without extra fields.
/// </summary>
public class EmptyNotice : JsonPayload
{
}
