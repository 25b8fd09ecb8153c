using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ChatSentArgs : EventArgs
{
    public ImageTile Event { get; }

    public ChatSentArgs(ImageTile e)
    {
        Event = e;
    }
}
