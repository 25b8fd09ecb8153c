/*
 * Derives from System.EventArgs rather than UserEventArgs and pairs a TwitchUser with a channel
 * string.
 */
using System;
using Newtonsoft.Json;
using Twitch.Common.Models;

public class UserBannedEventArgs : System.EventArgs
{
    [JsonProperty("user")]
    public TwitchUser User { get; set; }
    [JsonProperty("channel")]
    public string Channel { get; set; }
}
