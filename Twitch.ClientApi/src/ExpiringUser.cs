/*
 * Maps a JSON user record with id, display name and an expiry kept as an unparsed string.
 */
using Newtonsoft.Json;

public class ExpiringUser
{
    public ExpiringUser() { }

    [JsonProperty("user_id")]
    public string Id { get; set; }

    [JsonProperty("user_name")]
    public string Display { get; set; }

    [JsonProperty("expires_at")]
    public string ExpiresAt { get; set; }
}
