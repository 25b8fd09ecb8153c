using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as ModerationEventArgs copies them.
/// </summary>
public class FileReceivedArgs : ModerationEventArgs
{
    public FileEntry Event { get; }

    public FileReceivedArgs(FileEntry e) : base(e)
    {
        Event = e;
    }
}
