using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class NotebookSavedArgs : EventArgs
{
    public OrderItem Event { get; }

    public NotebookSavedArgs(OrderItem e)
    {
        Event = e;
    }
}
