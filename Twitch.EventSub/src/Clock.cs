using System;

/// <summary>
/// The clock the EventSub client stamps received messages with (UTC, the time ProcessMessage
/// compares against).
/// </summary>
internal static class Clock
{
    public static DateTime Now() => DateTime.UtcNow;
}
