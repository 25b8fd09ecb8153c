using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PollEnd copies them.
/// </summary>
public class LoginAttemptArgs : PollEnd
{
    public LoginAttempt Event { get; }

    public LoginAttemptArgs(LoginAttempt e) : base(e)
    {
        Event = e;
    }
}
