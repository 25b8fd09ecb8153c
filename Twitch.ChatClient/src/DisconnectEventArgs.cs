using System;

/// <summary>
/// The payload of TwitchChatClient.Disconnected as TwitchChatClient.MessageDispatch (RaiseRoomState) raises it:
/// the message it wraps.
/// </summary>
public class DisconnectEventArgs : EventArgs
{
    public DisconnectEventArgs(ChatMessage2 message)
    {
        Message = message;
    }

    public ChatMessage2 Message { get; }
}
