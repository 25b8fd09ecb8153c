using System;

/// <summary>The request ids a session refresh sends (nonce and device id), made from the clock.</summary>
public static class RequestId
{
    public static string GenerateFromMilliseconds() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();

    public static string GenerateFromTicks() => DateTime.UtcNow.Ticks.ToString();
}
