using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class OrderCancelledArgs : EventArgs
{
    public UserProfile Event { get; }

    public OrderCancelledArgs(UserProfile e)
    {
        Event = e;
    }
}
