/// <summary>
/// Names three connection phases; with no explicit values, Connecting is 0, Connected is 1 and
/// Disconnected is 2.
/// </summary>
public enum ConnectionState2
{
    Connecting,
    Connected,
    Disconnected
}
