using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class LoginAttemptArgs : EventArgs
{
    public LoginAttempt Event { get; }

    public LoginAttemptArgs(LoginAttempt e)
    {
        Event = e;
    }
}
