using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PollEndedEvent copies them.
/// </summary>
public class TicketClosedArgs : PollEndedEvent
{
    public LoginAttempt Event { get; }

    public TicketClosedArgs(LoginAttempt e) : base(e)
    {
        Event = e;
    }
}
