using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class InviteSentArgs : EventArgs
{
    public WorkflowStep Event { get; }

    public InviteSentArgs(WorkflowStep e)
    {
        Event = e;
    }
}
