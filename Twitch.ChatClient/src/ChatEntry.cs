using Twitch.Common.Models;

/// <summary>
/// One viewer of a channel, as TwitchChatClient.MessageDispatch (RegisterViewer) queues it for the batched
/// viewer events.
/// </summary>
public class ChatEntry
{
    public TwitchUser User { get; set; }

    public string Channel { get; set; }
}
