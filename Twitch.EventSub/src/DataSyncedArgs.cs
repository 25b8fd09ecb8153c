using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PollClosedEvent copies them.
/// </summary>
public class DataSyncedArgs : PollClosedEvent
{
    public LoginAttempt Event { get; }

    public DataSyncedArgs(LoginAttempt e) : base(e)
    {
        Event = e;
    }
}
