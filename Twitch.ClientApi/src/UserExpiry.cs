/*
 * Maps a user's id, display name and expiry, keeping the expiry as unparsed text.
 */
using Newtonsoft.Json;

public class UserExpiry
{
    [JsonProperty("user_id")]
    public string Id { get; set; }

    [JsonProperty("user_name")]
    public string Display { get; set; }

    [JsonProperty("expires_at")]
    public string ExpiresAt { get; set; }
}
