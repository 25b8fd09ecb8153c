using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as ModeratorSessionEvent copies them.
/// </summary>
public class PaymentFailedArgs : ModeratorSessionEvent
{
    public Vendor Event { get; }

    public PaymentFailedArgs(Vendor e) : base(e)
    {
        Event = e;
    }
}
