using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class BookingConfirmedArgs : EventArgs
{
    public Invoice Event { get; }

    public BookingConfirmedArgs(Invoice e)
    {
        Event = e;
    }
}
