using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as RaidEvent copies them.
/// </summary>
public class ListRefreshedArgs : RaidEvent
{
    public ErrorReport Event { get; }

    public ListRefreshedArgs(ErrorReport e) : base(e)
    {
        Event = e;
    }
}
