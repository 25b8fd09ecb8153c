using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class TicketClosedArgs : EventArgs
{
    public LoginAttempt Event { get; }

    public TicketClosedArgs(LoginAttempt e)
    {
        Event = e;
    }
}
