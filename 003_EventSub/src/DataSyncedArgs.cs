using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class DataSyncedArgs : EventArgs
{
    public LoginAttempt Event { get; }

    public DataSyncedArgs(LoginAttempt e)
    {
        Event = e;
    }
}
