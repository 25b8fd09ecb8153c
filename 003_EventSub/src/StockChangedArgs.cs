using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class StockChangedArgs : EventArgs
{
    public NotificationMessage Event { get; }

    public StockChangedArgs(NotificationMessage e)
    {
        Event = e;
    }
}
