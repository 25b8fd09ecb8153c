using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PredictionLockedEvent copies them.
/// </summary>
public class StockChangedArgs : PredictionLockedEvent
{
    public NotificationMessage Event { get; }

    public StockChangedArgs(NotificationMessage e) : base(e)
    {
        Event = e;
    }
}
