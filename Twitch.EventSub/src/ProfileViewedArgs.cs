using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ProfileViewedArgs : EventArgs
{
    public Playlist Event { get; }

    public ProfileViewedArgs(Playlist e)
    {
        Event = e;
    }
}
