using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ScheduleChangedArgs : EventArgs
{
    public ScheduleEntry Event { get; }

    public ScheduleChangedArgs(ScheduleEntry e)
    {
        Event = e;
    }
}
