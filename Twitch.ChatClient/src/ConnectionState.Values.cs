using System;
using Newtonsoft.Json;
using Serilog;
using WebSocketSharp;

/// <summary>
/// Current state of the client's connection.
/// </summary>
public enum ConnectionState : System.Int32 {
    /// <summary>
    /// Still connecting
    /// </summary>
    Connecting = 0,
    /// <summary>
    /// Connected
    /// </summary>
    Connected = 1,
    /// <summary>
    /// Disconnected
    /// </summary>
    Disconnected = 2,
}
