/*
 * Event arguments carrying a ChannelNoticeInfo, exposed read-only and serialized under "message".
 */
using System;
using Newtonsoft.Json;

public class MessageEventArgs2 : EventArgs
{
    private readonly ChannelNoticeInfo _Message;

    [JsonProperty("message")]
    public ChannelNoticeInfo Message => _Message;

    /// <summary>
    /// Leaves Message null, because the backing field is assigned only by the other constructor.
    /// </summary>
    public MessageEventArgs2()
    {
    }

    public MessageEventArgs2(ChannelNoticeInfo message)
    {
        _Message = message;
    }
}
