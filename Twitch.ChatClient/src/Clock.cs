using System;

/// <summary>The clock the chat client stamps received lines with (UTC).</summary>
internal static class Clock
{
    public static DateTime GetUtcNow() => DateTime.UtcNow;
}
