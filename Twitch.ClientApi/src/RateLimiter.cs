using System.Collections.Generic;

/// <summary>The wait before retrying a rate-limited address: one second, doubled each time that address is limited again.</summary>
public static class RateLimiter
{
    private static readonly Dictionary<string, int> timeouts = new Dictionary<string, int>();

    public static int AddTimeout(string url)
    {
        lock (timeouts)
        {
            timeouts[url] = timeouts.TryGetValue(url, out var ms) ? ms * 2 : 1000;
            return timeouts[url];
        }
    }
}
