/*
 * Adds a viewer count and a profile image string to UserEventArgs.
 */
using Newtonsoft.Json;
using Twitch.Common.Models;

public class ViewerStatus : UserEventArgs
{
    [JsonProperty("viewerCount")]
    public int ViewerCount { get; set; }

    [JsonProperty("profileImage")]
    public string ProfileImage { get; set; }
}
