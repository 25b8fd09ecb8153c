using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>The transport of an EventSub subscription (method websocket with its session id).</summary>
    public class EventSubTransport
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
