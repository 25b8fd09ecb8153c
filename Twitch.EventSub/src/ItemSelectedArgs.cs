using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ItemSelectedArgs : EventArgs
{
    public Selection Event { get; }

    public ItemSelectedArgs(Selection e)
    {
        Event = e;
    }
}
