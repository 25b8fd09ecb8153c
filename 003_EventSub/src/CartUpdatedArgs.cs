using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class CartUpdatedArgs : EventArgs
{
    public SessionToken Event { get; }

    public CartUpdatedArgs(SessionToken e)
    {
        Event = e;
    }
}
