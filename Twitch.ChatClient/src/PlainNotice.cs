/*
 * Adds a Channel string to UserEventArgs; with no JsonProperty, Newtonsoft.Json matches it by its
 * own name.
 */
using Newtonsoft.Json;
using Twitch.Common.Models;

public class PlainNotice : UserEventArgs
{
    public string Channel { get; set; }
}
