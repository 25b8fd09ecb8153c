using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class TaskStartedArgs : EventArgs
{
    public TextBlock Event { get; }

    public TaskStartedArgs(TextBlock e)
    {
        Event = e;
    }
}
