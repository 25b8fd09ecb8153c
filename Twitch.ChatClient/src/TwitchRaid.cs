/*
 * Raid payload read from JSON with the viewer count and a profile image string.
 */
using Newtonsoft.Json;

public class TwitchRaid : JsonPayload
{
    [JsonProperty("viewerCount")]
    public int ViewerCount { get; set; }

    [JsonProperty("profileImage")]
    public string ProfileImage { get; set; }
}
