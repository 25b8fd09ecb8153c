/// <summary>
/// The three phases a connection can be in: connecting, connected, disconnected.
/// </summary>
public enum ConnectionState
{
    Connecting,

    Connected,

    Disconnected
}
