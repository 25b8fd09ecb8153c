using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class PhotoTaggedArgs : EventArgs
{
    public Ticket Event { get; }

    public PhotoTaggedArgs(Ticket e)
    {
        Event = e;
    }
}
