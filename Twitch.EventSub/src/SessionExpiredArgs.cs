using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class SessionExpiredArgs : EventArgs
{
    public Comment Event { get; }

    public SessionExpiredArgs(Comment e)
    {
        Event = e;
    }
}
