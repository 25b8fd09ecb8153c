using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PollBeginEvent copies them.
/// </summary>
public class ProfileUpdatedArgs : PollBeginEvent
{
    public ProfileChange Event { get; }

    public ProfileUpdatedArgs(ProfileChange e) : base(e)
    {
        Event = e;
    }
}
