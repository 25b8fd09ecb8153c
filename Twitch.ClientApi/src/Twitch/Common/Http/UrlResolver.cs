using System;

namespace Twitch.Common.Http
{
    /// <summary>The Helix address (the TWITCH_HELIX_URL setting), without the trailing slash: callers add "/path".</summary>
    public static class UrlResolver
    {
        public static string BaseLink => (Environment.GetEnvironmentVariable("TWITCH_HELIX_URL") ?? "https://api.twitch.tv/helix/").TrimEnd('/');
    }
}
