/// <summary>
/// The ChatClient's connection state
/// </summary>
public enum ConnectionState
{
    Connecting,
    Connected,
    Disconnected,
}
