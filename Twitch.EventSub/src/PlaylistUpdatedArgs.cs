using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class PlaylistUpdatedArgs : EventArgs
{
    public ChannelBanEvent Event { get; }

    public PlaylistUpdatedArgs(ChannelBanEvent e)
    {
        Event = e;
    }
}
