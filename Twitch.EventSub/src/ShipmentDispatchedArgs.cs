using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ShipmentDispatchedArgs : EventArgs
{
    public ReportFilter Event { get; }

    public ShipmentDispatchedArgs(ReportFilter e)
    {
        Event = e;
    }
}
