using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class RefundIssuedArgs : EventArgs
{
    public Wallet Event { get; }

    public RefundIssuedArgs(Wallet e)
    {
        Event = e;
    }
}
