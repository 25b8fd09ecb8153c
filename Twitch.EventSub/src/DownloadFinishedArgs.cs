using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class DownloadFinishedArgs : EventArgs
{
    public Gallery Event { get; }

    public DownloadFinishedArgs(Gallery e)
    {
        Event = e;
    }
}
