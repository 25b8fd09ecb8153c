using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PollProgressEvent copies them.
/// </summary>
public class UserLoggedInArgs : PollProgressEvent
{
    public InvoiceLine Event { get; }

    public UserLoggedInArgs(InvoiceLine e) : base(e)
    {
        Event = e;
    }
}
