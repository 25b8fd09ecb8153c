using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ReviewPostedArgs : EventArgs
{
    public Invitation Event { get; }

    public ReviewPostedArgs(Invitation e)
    {
        Event = e;
    }
}
