/*
 * Routes each incoming IRC message to a handler chosen by its command, then may log how long the
 * message took to handle. ProcessMessage is the entry point. RaiseStatusChanged and
 * RaiseUpdateRequested copy message fields and tags into data objects and invoke their events,
 * returning early when nothing is subscribed. GetDictionaryValue returns null for absent tags, so
 * optional tags are read without throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public partial class ShieldModeService : ChatClientBase
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void ProcessMessage(IrcMessage message)
    {
        var command = message.Command;

        // A command that matches no case dispatches nothing, but the timing log below still runs
        // for it.
        switch (command)
        {
            case ChatConstants.EventsCommand:
                DispatchEvents(message);
                break;

            case ChatConstants.MessageCommand:
                OnMessageReceived(message);
                break;

            case ChatConstants.StateCommand:
                HandleStateCommand(message);
                break;

            case ChatConstants.StatusCommand:
                RaiseStatusChanged(message);
                break;

            case ChatConstants.UpdateCommand:
                RaiseUpdateRequested(message);
                break;

            case ChatConstants.CloseCommand:
                CloseConnection();
                break;

            case ChatConstants.TagsCommand:
                CopyTags(message);
                break;

            case ChatConstants.InfoCommand:
                HandleInfoCommand(message);
                break;

            case ChatConstants.NotificationCommand:
                HandleNotificationCommand(message);
                break;

            case ChatConstants.ViewerCommand:
                ProcessViewerUpdate(message);
                break;

            case ChatConstants.RequestCommand:
                HandleRequestCommand(message);
                break;

            case ChatConstants.UserEventCommand:
                RaiseUserEvent(message);
                break;

            case ChatConstants.NoticeCommand:
                HandleNoticeCommand(message);
                break;

            case ChatConstants.GlobalStateCommand:
                HandleGlobalStateCommand(message);
                break;

            case ChatConstants.AlertCommand:
                HandleAlertCommand(message);
                break;
        }

        // Timing is logged only when the message has a non-default ReceivedAt and BadgesEnabled is
        // true. ReceivedAt only gates the log; the elapsed time itself is measured from StartedAt.
        if (message.ReceivedAt == default(DateTime) || !BadgesEnabled)
            return;

        var now = GetCurrentTime();
        var elapsed = now - message.StartedAt;
        var elapsedText = FormatText(ChatConstants.ElapsedFormat, elapsed.TotalMilliseconds);

        // Elapsed time is computed for every qualifying message, but a log line is written only
        // when the message carries the id tag.
        if (message.Tags.TryGetValue(ChatConstants.IdTag, out var id))
        {
            // The log line joins the prefix, channel name, separator, message id, formatted
            // elapsed milliseconds and suffix, in that order.
            LogVerbose(ChatClientBase.Log, ConcatArray(new string[]
            {
                ChatConstants.LogPrefix,
                ChannelName,
                ChatConstants.LogSeparator,
                id,
                elapsedText,
                ChatConstants.LogSuffix
            }));
        }
    }

    /// <summary>
    /// Gets a specific value from a dictionary without throwing exceptions
    /// </summary>
    private string GetDictionaryValue(
        Dictionary<string, string> meta,
        string key)
    {
        // TryGetValue leaves value at its default of null when the key is missing, so callers
        // receive null rather than an exception.
        meta.TryGetValue(key, out var value);
        return value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseStatusChanged(IrcMessage message)
    {
        // With no subscriber there is no point building the message data, so all of the work is
        // skipped.
        if (statusChanged == null)
            return;

        var tags = message.Tags;
        // messageId stays null when the message has no message-id tag.
        tags.TryGetValue(ChatConstants.MessageIdTag, out var messageId);
        PaidMessageInfo paidInfo = null;

        // Paid details are built only when the amount tag is present. This choice also decides
        // IsPaid further down, which is true exactly when paidInfo was created.
        if (tags.TryGetValue(ChatConstants.PaidAmountTag, out var amount))
        {
            var level = GetDictionaryValue(tags, ChatConstants.PaidLevelTag);
            // Level is the one-based position of the level tag in TrackedTagNames. A level found
            // at index 2 gives Level 3. A level not in the list gives IndexOf -1, which maps to
            // Level 1, the same value as index 0.
            var levelIndex = TrackedTagNames.IndexOf(level);

            // IsSystemMessage is true only when the parsed system-message tag equals exactly 1.
            paidInfo = new PaidMessageInfo
            {
                Amount = ParseInt(amount),
                Exponent = ParseInt(GetDictionaryValue(tags, ChatConstants.PaidExponentTag)),
                Currency = GetDictionaryValue(tags, ChatConstants.PaidCurrencyTag),
                Count = ParseInt(GetDictionaryValue(tags, ChatConstants.PaidCountTag)),
                IsSystemMessage = ParseInt(GetDictionaryValue(tags, ChatConstants.PaidSystemMessageTag)) == 1,
                Level = levelIndex == -1 ? 1 : levelIndex + 1
            };
        }

        // IsModerator is also true for the broadcaster. IsBadgeTagUser is true when the sender's
        // user name is identical to BadgeTagName.
        var data = new ChatMessageData
        {
            Text = message.Text,
            MessageId = messageId,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Role = message.Role,
            IsModerator = message.IsModerator || message.IsBroadcaster,
            UserId = message.UserId,
            Color = message.Color,
            Badges = message.Badges,
            Channel = message.Channel,
            Emotes = message.Emotes,
            IsAction = message.IsAction,
            IsHighlighted = message.IsHighlighted,
            IsBadgeTagUser = AreStringsIdentical(message.UserName, BadgeTagName),
            IsFirstMessage = message.IsFirstMessage,
            IsReturningChatter = message.IsReturningChatter,
            Bits = message.Bits,
            ReplyParentId = message.ReplyParentId,
            ChannelId = message.ChannelId,
            IsVip = message.IsVip,
            Timestamp = message.Timestamp,
            IsSubscriber = message.IsSubscriber,
            SubscriberMonths = message.SubscriberMonths,
            IsPaid = paidInfo != null,
            PaidInfo = paidInfo
        };

        var args = new StatusChangedEventArgs(data);
        statusChanged.Invoke(this, args);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseUpdateRequested(IrcMessage message)
    {
        // As with status changes, the data is built only when a handler is attached.
        if (updateRequested == null)
            return;

        // When the update tag is absent, Value is passed on as null instead of the method failing.
        message.Tags.TryGetValue(ChatConstants.UpdateTag, out var value);

        var data = new UpdateRequestData
        {
            Value = value,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            UserId = message.UserId,
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp
        };

        var args = new UpdateRequestedEventArgs(data);
        updateRequested.Invoke(this, args);
    }
}
