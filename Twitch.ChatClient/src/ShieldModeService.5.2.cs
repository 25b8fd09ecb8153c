/*
 * Handles incoming chat protocol messages for one channel. User notices are dispatched by their
 * message id, and value-change and value-failure notices become event arguments raised to
 * subscribers. Notice ids are matched by prefix and logged as errors with the raw message, while
 * room-state tags update the room's flags and numbers. EnqueueSubscription queues a subscription
 * and starts a polling task, shortening its delay by the time since the last poll, which is kept
 * in lastPing through LastPoll.
 */
using System;
using Twitch.Common.Models.Chat;
using Twitch.Common.Models.Chat.Irc;

public partial class ShieldModeService : ChatClientBase
{
    /// <summary>
    /// Alias over the lastPing field; EnqueueSubscription reads it to shorten the next delay and
    /// writes it after each enqueue.
    /// </summary>
    private DateTime LastPoll
    {
        get { return lastPing; }
        set { lastPing = value; }
    }

    private void OnUserNotice(IrcMessage b)
    {
        // Messages without a msg-id tag are dropped silently before any dispatch.
        if (!b.Tags.ContainsKey("msg-id"))
            return;

        var msgId = b.Tags[TwitchTags.MessageId];

        // Three ids are matched only so they are ignored instead of reaching the default branch,
        // which prints any unrecognised id.
        switch (msgId)
        {
            case TwitchConstants.MessageId_RoomStateUpdated:
                OnRoomStateUpdated(b);
                break;
            case TwitchConstants.MessageId_Subscription:
                OnSubscriptionReceived(b);
                break;
            case TwitchConstants.MessageId_ChannelCreated:
                CreateChannel(b);
                break;
            case TwitchConstants.MessageId_Ignored1:
                break;
            case TwitchConstants.MessageId_ClearChat:
                OnClearChatReceived(b);
                break;
            case TwitchConstants.MessageId_ValueFailed:
                OnValueFailed(b);
                break;
            case TwitchConstants.MessageId_JoinChannel:
                JoinChannel(b);
                break;
            case TwitchConstants.MessageId_ValueChanged:
                OnValueChanged(b);
                break;
            case TwitchConstants.MessageId_Ignored2:
                break;
            case TwitchConstants.MessageId_Ignored3:
                break;
            default:
                PrintLine(msgId);
                break;
        }
    }

    private void OnValueChanged(IrcMessage b)
    {
        string name;
        // The TryGetValue result is discarded, so name stays null when the target user tag is
        // absent.
        b.Tags.TryGetValue(TwitchTags.TargetUserName, out name);
        int amount = ParseInt(GetDictionaryValue(b.Tags, TwitchTags.Amount));
        string unit = b.Tags[TwitchTags.Unit];
        int decimalPlaces = ParseInt(GetDictionaryValue(b.Tags, TwitchTags.DecimalPlaces));
        // Amount is a scaled integer divided in double arithmetic: amount 1500 with decimalPlaces
        // 2 gives 1500 / 10^2 = 15.0.
        double value = amount / RaiseToPower(10d, decimalPlaces);
        string title = ReplaceText(b.Tags[TwitchTags.Title], TwitchConstants.TitleSearch, TwitchConstants.TitleReplacement);

        // The arguments are built only when a handler is attached, unlike OnValueFailed, which
        // always builds them.
        if (valueChanged != null)
        {
            // IsPrivileged is true when the sender is the broadcaster, a moderator or staff.
            var eventArgs = new ValueChangedEventArgs
            {
                Name = name,
                UserId = b.UserId,
                Login = b.Login,
                DisplayName = b.DisplayName,
                Role = b.Role,
                IsPrivileged = b.IsBroadcaster || b.IsModerator || b.IsStaff,
                Badges = b.Badges,
                Amount = amount,
                Unit = unit,
                DecimalPlaces = decimalPlaces,
                Value = value,
                Title = title,
                Text = b.Text,
                SentAt = b.SentAt
            };
            valueChanged.Invoke(this, eventArgs);
        }
    }

    private void OnValueFailed(IrcMessage b)
    {
        string name;
        b.Tags.TryGetValue(TwitchTags.Login, out name);
        int amount = ParseInt(b.Tags[TwitchTags.FailedAmount]);
        int decimalPlaces = ParseInt(b.Tags[TwitchTags.DecimalPlaces]);
        // Same scaling as OnValueChanged: amount 250 with decimalPlaces 1 gives 25.0.
        double value = amount / RaiseToPower(10d, decimalPlaces);
        string unit = b.Tags[TwitchTags.FailedUnit];
        string description = b.Tags[TwitchTags.FailureDescription];

        // RawMessage falls back to an empty string, so handlers never see null in that field.
        var eventArgs = new ValueFailedEventArgs
        {
            Name = name,
            UserId = b.UserId,
            Login = b.Login,
            DisplayName = b.DisplayName,
            Role = b.Role,
            IsPrivileged = b.IsBroadcaster || b.IsModerator || b.IsStaff,
            Badges = b.Badges,
            Description = description,
            Amount = amount,
            Unit = unit,
            DecimalPlaces = decimalPlaces,
            Value = value,
            MessageId = b.MessageId,
            Text = b.Text,
            RawMessage = b.RawMessage ?? string.Empty,
            SentAt = b.SentAt
        };

        valueFailed?.Invoke(this, eventArgs);
    }

    private void OnNotice(IrcMessage b)
    {
        string msgId;
        // Notices without the notice id tag are ignored.
        if (!b.Tags.TryGetValue(TwitchTags.NoticeId, out msgId))
            return;

        // Prefixes are tested in order and only the first match is logged; ids matching none of
        // the five are dropped without a log entry.
        if (StartsWithText(msgId, TwitchConstants.NoticePrefix1))
        {
            LogError(ConcatArray(new string[] { TwitchConstants.NoticeLogStart1, ChannelName, TwitchConstants.NoticeLogMiddle1, msgId, TwitchConstants.NoticeLogEnd1, b.RawMessage }));
        }
        else if (StartsWithText(msgId, TwitchConstants.NoticePrefix2))
        {
            LogError(ConcatArray(new string[] { TwitchConstants.NoticeLogStart2, ChannelName, TwitchConstants.NoticeLogMiddle2, msgId, TwitchConstants.NoticeLogEnd2, b.RawMessage }));
        }
        else if (StartsWithText(msgId, TwitchConstants.NoticePrefix3))
        {
            LogError(ConcatArray(new string[] { TwitchConstants.ChannelLogStart, ChannelName, TwitchConstants.NoticeLogMiddle3, msgId, TwitchConstants.NoticeLogEnd3, b.RawMessage }));
        }
        else if (StartsWithText(msgId, TwitchConstants.NoticePrefix4))
        {
            LogError(ConcatArray(new string[] { TwitchConstants.NoticeLogStart4, ChannelName, TwitchConstants.NoticeLogMiddle4, msgId, TwitchConstants.NoticeLogEnd4, b.RawMessage }));
        }
        else if (StartsWithText(msgId, TwitchConstants.NoticePrefix5))
        {
            LogError(ConcatArray(new string[] { TwitchConstants.NoticeLogStart2, ChannelName, TwitchConstants.NoticeLogMiddle5, msgId, TwitchConstants.NoticeLogEnd2, b.RawMessage }));
        }
    }

    private void OnRoomState(IrcMessage b)
    {
        string flagOne;
        // Each setting changes only when its tag is present, so a partial room-state message
        // leaves the other settings at their previous values.
        if (b.Tags.TryGetValue(TwitchTags.RoomFlagOne, out flagOne))
        {
            // The flag becomes true only when the tag equals FlagEnabledValue; any other present
            // value sets it false.
            RoomFlagOne = StringEquals(flagOne, TwitchConstants.FlagEnabledValue);
        }

        string flagTwo;
        if (b.Tags.TryGetValue(TwitchTags.RoomFlagTwo, out flagTwo))
        {
            RoomFlagTwo = StringEquals(flagTwo, TwitchConstants.FlagEnabledValue);
        }

        string valueOneText;
        int valueOne;
        // A value that fails integer parsing is skipped, keeping the previous setting.
        if (b.Tags.TryGetValue(TwitchTags.RoomValueOne, out valueOneText) && int.TryParse(valueOneText, out valueOne))
        {
            RoomValueOne = valueOne;
        }

        string valueTwoText;
        int valueTwo;
        if (b.Tags.TryGetValue(TwitchTags.RoomValueTwo, out valueTwoText) && int.TryParse(valueTwoText, out valueTwo))
        {
            RoomValueTwo = valueTwo;
        }
    }

    private void OnConnected(IrcMessage b)
    {
        // Auto-reconnect is enabled before MarkConnected runs.
        AutoReconnect = true;
        LogDebug(ChatClientBase.Log, ConcatThree(TwitchConstants.ChannelLogStart, ChannelName, TwitchConstants.ConnectedLogEnd));
        MarkConnected();
    }

    private void EnqueueSubscription(Subscription subscription)
    {
        var request = new PollingRequest();
        request.Parent = this;
        // Each enqueue cancels the previous cancellation source and replaces it with a fresh one.
        CancelSource(pingCancellation);
        pingCancellation = CreateCancellationSource();
        request.DelayMs = 50;

        var now = DateTime.UtcNow;
        var elapsed = now.Subtract(LastPoll);
        // With 20 ms since the last poll the delay becomes 50 - 20 = 30 ms; after 50 ms or more
        // the full 50 ms remains.
        if (elapsed.TotalMilliseconds < request.DelayMs)
        {
            request.DelayMs -= (int)elapsed.TotalMilliseconds;
        }

        pendingSubscriptions.Add(subscription);
        RunTask(request.RunPollAsync);
        // The stored poll time is the one sampled before the task started, not the time the task
        // finishes.
        LastPoll = now;
    }
}
