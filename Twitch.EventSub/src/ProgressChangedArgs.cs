using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ProgressChangedArgs : EventArgs
{
    public Reminder Event { get; }

    public ProgressChangedArgs(Reminder e)
    {
        Event = e;
    }
}
