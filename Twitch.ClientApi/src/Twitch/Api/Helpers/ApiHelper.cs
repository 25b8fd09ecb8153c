using Newtonsoft.Json.Linq;

namespace Twitch.Api.Helpers
{
    /// <summary>The reply checks of TwitchApiClient.PredictionsAndClips.</summary>
    public static class ApiHelper
    {
        /// <summary>True when the reply is an error reply (it holds "error").</summary>
        public static bool CheckForError(JObject data, string message) => data["error"] != null;
    }
}
