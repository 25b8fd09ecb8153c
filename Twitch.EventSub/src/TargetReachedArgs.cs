using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class TargetReachedArgs : EventArgs
{
    public object Event { get; }

    public TargetReachedArgs(Invoice e)
    {
        Event = e;
    }

    public TargetReachedArgs(Customer e)
    {
        Event = e;
    }
}
