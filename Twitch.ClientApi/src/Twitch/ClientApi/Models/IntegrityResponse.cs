using Newtonsoft.Json;

namespace Twitch.ClientApi.Models
{
    /// <summary>The GraphQL ClientIntegrity query's answer.</summary>
    public class IntegrityResponse
    {
        [JsonProperty("integrity")]
        public IntegrityToken Integrity { get; set; }

        public class IntegrityToken
        {
            [JsonProperty("token")]
            public string Token { get; set; }
        }
    }
}
