using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ReportGeneratedArgs : EventArgs
{
    public PaymentRecord Event { get; }

    public ReportGeneratedArgs(PaymentRecord e)
    {
        Event = e;
    }
}
