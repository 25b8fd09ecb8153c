using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>The id of a clip that Helix's create-clip call started.</summary>
    public class ClipCreated
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
