/*
 * Event data pairing a user record with a channel name, both settable and serialized by Json.NET
 * as "user" and "channel".
 */
using System;
using Newtonsoft.Json;

public class UserChannelEventArgs : EventArgs
{
    private FileRecord userList;
    private string channelName;

    /// <summary>
    /// Backed by the userList field.
    /// </summary>
    [JsonProperty("user")]
    public FileRecord User
    {
        get { return userList; }
        set { userList = value; }
    }

    [JsonProperty("channel")]
    public string Channel
    {
        get { return channelName; }
        set { channelName = value; }
    }
}
