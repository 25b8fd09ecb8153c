using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class VendorUpdatedArgs : EventArgs
{
    public AccountInfo Event { get; }

    public VendorUpdatedArgs(AccountInfo e)
    {
        Event = e;
    }
}
