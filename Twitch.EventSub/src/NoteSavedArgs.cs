using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class NoteSavedArgs : EventArgs
{
    public Photo Event { get; }

    public NoteSavedArgs(Photo e)
    {
        Event = e;
    }
}
