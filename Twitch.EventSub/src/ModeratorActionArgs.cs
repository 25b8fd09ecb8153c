using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ModeratorActionArgs : EventArgs
{
    public ModeratorEventInfo Event { get; }

    public ModeratorActionArgs(ModeratorEventInfo e)
    {
        Event = e;
    }
}
