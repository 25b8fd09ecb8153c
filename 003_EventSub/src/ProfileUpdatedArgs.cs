using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ProfileUpdatedArgs : EventArgs
{
    public ProfileChange Event { get; }

    public ProfileUpdatedArgs(ProfileChange e)
    {
        Event = e;
    }
}
