using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ErrorOccurredArgs : EventArgs
{
    public ErrorDetails Event { get; }

    public ErrorOccurredArgs(ErrorDetails e)
    {
        Event = e;
    }
}
