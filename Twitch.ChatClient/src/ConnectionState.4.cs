using System.Runtime.CompilerServices;

/// <summary>Connection state.</summary>
public enum ConnectionState
{
    /// <summary>
    /// Currently connecting state
    /// </summary>
    Connecting = 0,

    /// <summary>
    /// Connection state
    /// </summary>
    Connected = 1,

    /// <summary>
    /// Disconnected state
    /// </summary>
    Disconnected = 2
}
