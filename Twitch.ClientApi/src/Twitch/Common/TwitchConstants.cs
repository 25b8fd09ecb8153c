using System;

namespace Twitch.Common
{
    /// <summary>The Helix addresses the client reads; the host is the TWITCH_HELIX_URL setting.</summary>
    public static class TwitchConstants
    {
        private static string HelixUrl => Environment.GetEnvironmentVariable("TWITCH_HELIX_URL") ?? "https://api.twitch.tv/helix/";

        public static string PollUrl => HelixUrl + "polls";

        public static string PredictionUrl => HelixUrl + "predictions";
    }
}
