/*
 * Identifies the token's user and keeps its expiry as an unparsed string.
 */
using Newtonsoft.Json;

public class UserAccessToken
{
    [JsonProperty("user_id")]
    public string Id { get; set; }

    [JsonProperty("user_name")]
    public string Display { get; set; }

    [JsonProperty("expires_at")]
    public string ExpiresAt { get; set; }
}
