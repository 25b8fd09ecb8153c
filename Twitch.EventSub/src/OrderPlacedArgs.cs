using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class OrderPlacedArgs : EventArgs
{
    public ShipmentStatus Event { get; }

    public OrderPlacedArgs(ShipmentStatus e)
    {
        Event = e;
    }
}
