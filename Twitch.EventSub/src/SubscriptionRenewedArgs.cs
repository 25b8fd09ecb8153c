using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class SubscriptionRenewedArgs : EventArgs
{
    public Subscription Event { get; }

    public SubscriptionRenewedArgs(Subscription e)
    {
        Event = e;
    }
}
