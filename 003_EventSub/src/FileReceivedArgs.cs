using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class FileReceivedArgs : EventArgs
{
    public FileEntry Event { get; }

    public FileReceivedArgs(FileEntry e)
    {
        Event = e;
    }
}
