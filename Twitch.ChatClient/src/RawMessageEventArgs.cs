using System;

/// <summary>
/// The payload type of TwitchChatClient.UserJoined; no built code raises it, so it has no members.
/// </summary>
public class RawMessageEventArgs : EventArgs
{
}
