using System;

namespace Twitch.Common.Api
{
    /// <summary>The API host the Twitch.ClientApi fragments name (the Helix setting, TWITCH_HELIX_URL).</summary>
    public static class Constants
    {
        public static string API_URL => Environment.GetEnvironmentVariable("TWITCH_HELIX_URL") ?? "https://api.twitch.tv/helix/";
    }
}
