using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PredictionLockScheduledEvent copies them.
/// </summary>
public class CartUpdatedArgs : PredictionLockScheduledEvent
{
    public SessionToken Event { get; }

    public CartUpdatedArgs(SessionToken e) : base(e)
    {
        Event = e;
    }
}
