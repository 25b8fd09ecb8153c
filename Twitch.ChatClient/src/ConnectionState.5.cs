/// <summary>
/// Three connection states; no values are given, so they number 0, 1 and 2.
/// </summary>
public enum ConnectionState
{
    Connecting,
    Connected,
    Disconnected
}
