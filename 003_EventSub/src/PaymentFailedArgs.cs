using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class PaymentFailedArgs : EventArgs
{
    public Vendor Event { get; }

    public PaymentFailedArgs(Vendor e)
    {
        Event = e;
    }
}
