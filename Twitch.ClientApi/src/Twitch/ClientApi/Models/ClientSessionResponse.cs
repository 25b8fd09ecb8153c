using Newtonsoft.Json;

namespace Twitch.ClientApi.Models
{
    /// <summary>The session host's answer to a session refresh.</summary>
    public class ClientSessionResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
