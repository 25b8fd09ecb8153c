using System;

/// <summary>
/// A single gift as the gift grouping (ChannelSession) holds it: whether it was attached to a
/// community gift notice, and that notice's gift count.
/// </summary>
public class UserStateEventArgs : EventArgs
{
    public bool IsAttached { get; set; }

    public int SessionId { get; set; }
}
