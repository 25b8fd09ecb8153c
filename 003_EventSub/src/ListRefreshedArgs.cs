using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ListRefreshedArgs : EventArgs
{
    public ErrorReport Event { get; }

    public ListRefreshedArgs(ErrorReport e)
    {
        Event = e;
    }
}
