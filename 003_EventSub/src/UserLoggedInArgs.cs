using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class UserLoggedInArgs : EventArgs
{
    public InvoiceLine Event { get; }

    public UserLoggedInArgs(InvoiceLine e)
    {
        Event = e;
    }
}
