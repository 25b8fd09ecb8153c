/*
 * Raid event data holding the viewer count and a profile image string.
 */
using Newtonsoft.Json;

public class RaidInfo : AnonymousMessage
{
    [JsonProperty("viewerCount")]
    public int ViewerCount { get; set; }

    [JsonProperty("profileImage")]
    public string ProfileImage { get; set; }
}
