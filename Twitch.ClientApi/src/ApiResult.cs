using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>A Helix reply read whole (TwitchApiClient.Emotes's drops entitlements; ApiClient.4 reads its records as Datas).</summary>
public class ApiResult
{
    [JsonProperty("data")]
    public JObject[] Datas { get; set; }
}
