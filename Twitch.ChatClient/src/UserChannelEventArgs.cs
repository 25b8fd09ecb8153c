/*
 * Event arguments pairing a TwitchUser with a channel name, both mapped from JSON keys.
 */
using System;
using Twitch.Common.Models;

using Newtonsoft.Json;

public class UserChannelEventArgs : EventArgs
{
    [JsonProperty("user")]
    public TwitchUser User { get; set; }

    [JsonProperty("channel")]
    public string Channel { get; set; }
}
