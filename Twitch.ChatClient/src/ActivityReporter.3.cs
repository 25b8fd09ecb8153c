/*
 * Connects a chat client's socket traffic to its state and events. Outgoing messages are queued in
 * outgoingMessages, and each one starts a new StartupRunner on the thread pool. Incoming messages
 * are routed to dispatch handlers by their "command" metadata entry. Other helpers update room
 * flags, cache user-state metadata and raise events when chat is cleared or a message is deleted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public partial class ActivityReporter : TwitchChatClientBase
{
    /// <summary>
    /// Wraps lastSendTime; QueueMessage reads it to get the time since the previous queued message,
    /// then sets it to the current time.
    /// </summary>
    private DateTime LastTick
    {
        get { return lastSendTime; }
        set { lastSendTime = value; }
    }

    private void _ClientConnected(ChatViewer message)
    {
        // IsOpen is set before OnConnected runs, so anything OnConnected triggers already sees the
        // client as open.
        IsOpen = true;
        Log.Information("Connected as " + Username + ".");
        OnConnected();
    }

    /// <summary>
    /// OUTGOING - Queues a message and schedules sending it
    /// </summary>
    /// <param name="message">The message to be sent.</param>
    private void QueueMessage(ChatRequest message)
    {
        var runner = new StartupRunner { Owner = this };
        // Cancels the current token source and replaces it, so anything still holding the old
        // token sees cancellation when the next message is queued.
        cancellationSource.Cancel();
        cancellationSource = new CancellationTokenSource();
        runner.RunCount = 50;
        DateTime now = DateTime.UtcNow;
        TimeSpan elapse = now.Subtract(LastTick);

        // RunCount starts at 50 and is reduced by the milliseconds elapsed only when fewer than 50
        // have passed. For example, 20 ms elapsed gives 30, while 80 ms elapsed leaves it at 50.
        if (elapse.TotalMilliseconds < runner.RunCount)
            runner.RunCount -= (int)elapse.TotalMilliseconds;

        outgoingMessages.Add(message);
        // The runner task is not awaited, and LastTick is updated only after it is started.
        Task.Run(runner.StartAsync);
        LastTick = now;
    }

    /// <summary>
    /// Process INCOMING raw messages
    /// </summary>
    /// <param name="message"></param>
    private void OnWebSocketClientMessage(ChatViewer message)
    {
        // Messages without a "command" entry are ignored.
        if (!message.Metadata.ContainsKey("command"))
            return;

        var command = message.Metadata["command"];

        switch (command)
        {
            case "PRIVMSG":
                DispatchChatMessage(message);
                break;
            case "USERSTATE":
                DispatchUserState(message);
                break;
            case "NOTICE":
                DispatchNotice(message);
                break;
            case "353":
                DispatchUserJoin(message);
                break;
            case "TIMEOUT":
                DispatchTimeout(message);
                break;
            case "BAN":
                DispatchBan(message);
                break;
            case "MODERATION":
                DispatchModeration(message);
                break;
            // These commands are accepted with no action, while any command not listed here goes
            // to HandleUnknownCommand.
            case "RECONNECT":
            case "CAP":
            case "PONG":
                break;
            default:
                HandleUnknownCommand(command);
                break;
        }
    }

    private void ReportNotice(ChatViewer message)
    {
        // Nothing is written when there is no notice-type or when it matches none of the five
        // listed values.
        if (!message.Metadata.TryGetValue("notice-type", out var noticeId))
            return;

        if (noticeId == "notice-1")
            WriteNotice("Notice for " + Username + " (" + noticeId + "): " + message.Token);
        else if (noticeId == "notice-2")
            WriteNotice("Error for " + Username + " (" + noticeId + "): " + message.Token);
        else if (noticeId == "notice-3")
            WriteNotice("[" + Username + "] " + noticeId + ": " + message.Token);
        else if (noticeId == "notice-4")
            WriteNotice("[" + Username + "] (" + noticeId + "): " + message.Token);
        else if (noticeId == "notice-5")
            WriteNotice("[" + Username + "] " + noticeId + " - " + message.Token);
    }

    private void UpdateRoomState(ChatViewer message)
    {
        // Flags become true only for the exact value "1". Delay and limit keep their previous
        // values when missing or not an integer.
        if (message.Metadata.TryGetValue("room-mode", out var mode))
            roomModeEnabled = mode == "1";

        if (message.Metadata.TryGetValue("room-restricted", out var restricted))
            roomRestricted = restricted == "1";

        if (message.Metadata.TryGetValue("room-delay", out var delayText) && int.TryParse(delayText, out var delay))
            roomDelay = delay;

        if (message.Metadata.TryGetValue("room-limit", out var limitText) && int.TryParse(limitText, out var limit))
            roomLimit = limit;
    }

    private void UpdateUserState(ChatViewer message)
    {
        // Returns early when the message's ChatColor equals the key computed for currentUser.
        if (message.ChatColor == GetUserKey(currentUser))
            return;

        // Removes "badges" from the incoming message's own metadata. Each remaining entry is then
        // copied into cache, overwriting any existing key.
        message.Metadata.Remove("badges");
        foreach (var key in message.Metadata)
            cache[key.Key] = key.Value;
    }

    private void ClearChat(ChatViewer message)
    {
        // With no target, this is treated as a whole-chat clear and raises StateChanged with empty
        // args.
        if (!message.Metadata.ContainsKey("target"))
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
            return;
        }

        // When target is present, both channel-id and any duration must be present and readable,
        // because the indexer and int.Parse are used.
        var channelId = message.Metadata["channel-id"];

        if (message.Metadata.ContainsKey("duration"))
            MessageReceived2?.Invoke(this, new DurationModel { ChannelId = channelId, UserName = message.Token, Duration = int.Parse(message.Metadata["duration"]) });
        else
            ErrorRaised?.Invoke(this, new MessageEventArgs2 { ChannelId = channelId, UserName = message.Token });
    }

    private void DeleteMessage(ChatViewer message)
    {
        // Returns early when RecordUpdated has no subscribers, before any metadata is read.
        if (RecordUpdated == null)
            return;

        if (!message.Metadata.TryGetValue("message-id", out var messageId))
            return;

        // Requires a user-name entry once message-id has been found.
        var userName = message.Metadata["user-name"];
        RecordUpdated.Invoke(this, new TargetedMessage { UserName = userName, MessageId = messageId, Message = message.Token });
    }

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously
    private async void AutoStart(ChatViewer message)
    {
    }
#pragma warning restore CS1998 // Async method lacks 'await' operators and will run synchronously
}
