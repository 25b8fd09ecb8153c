/*
 * Maps a JSON user record; the expiry stays a raw string and is never parsed here.
 */
using Newtonsoft.Json;

public class AuthenticatedUser
{
    [JsonProperty("user_id")]
    public string Id { get; set; }
    [JsonProperty("user_name")]
    public string Display { get; set; }
    [JsonProperty("expires_at")]
    public string ExpiresAt { get; set; }
}
