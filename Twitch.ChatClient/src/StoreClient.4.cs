/*
 * Turns parsed chat records held in ViewerProfile objects into typed events raised on the client:
 * viewer-in-channel updates, subscription and gift messages, gift batches, whispers, notices,
 * subscriber chat messages and charity donations. Most handlers read their values from the
 * record's Attributes tags, then return early when their event has no subscribers, though some
 * state is updated before that check. Gift tracking is shared: RaiseUserStateChanged seeds
 * pendingCounts and _AI7ExYprg20mmhq87gpJFmu6mud for a batch id, and ProcessPendingUpdates uses up
 * one count per matching message. The viewer event built by ProcessCommand is not raised here but
 * queued in pendingSubscriptions for a delayed task.
 */
using System;
using System.Runtime.CompilerServices;
using Twitch.Common.Enums;

public partial class StoreClient : CacheBase
{
    private void ProcessCommand(ViewerProfile b)
    {
        // When the record's user matches pathPrefix, ignoring case, its channel is queued in
        // pendingMessages unless IsSubscribed already reports it; this happens even when nobody
        // listens to viewersUpdated.
        if (string.Equals(b.Note, pathPrefix, StringComparison.OrdinalIgnoreCase))
        {
            if (!IsSubscribed(b.Description))
            {
                pendingMessages.Add(b.Description);
            }
        }

        if (viewersUpdated == null)
        {
            return;
        }

        var viewerRole = ViewerRole.Viewer;

        // The role defaults to Viewer and becomes Broadcaster only when NamesMatch pairs the user
        // with pathPrefix.
        if (NamesMatch(pathPrefix, b.Note))
        {
            viewerRole = ViewerRole.Broadcaster;
        }

        BadgeSet user = CreateBadgeSet();
        SetBadgeUserName(user, b.Note);
        SetBadgeRole(user, viewerRole);

        var message = new UserChannelEventArgs
        {
            User = user,
            Channel = b.Description
        };

        // The event is queued for a delayed task rather than raised here.
        ScheduleViewerRetry(message);
    }

    private DateTime LastActivity
    {
        get => lastActivity;
        set => lastActivity = value;
    }

    /// <summary>
    /// Each call cancels the previous cancellation source, so only the latest scheduled task keeps
    /// a live token, while every event still collects in pendingSubscriptions. The wait is 50 ms,
    /// shortened by the time since the last call.
    /// </summary>
    private void ScheduleViewerRetry(UserChannelEventArgs b)
    {
        PollingTrigger fiberState = new PollingTrigger
        {
            client = this
        };

        CancelSource(cancellationSource);
        cancellationSource = CreateCancellationSource();
        fiberState.delayMilliseconds = 50;

        var currentTime = GetNow();
        var deltaInMilliseconds = currentTime.Subtract(LastActivity).TotalMilliseconds;

        // Example: if the last call was 20 ms ago, the delay becomes 50 - 20 = 30 ms; if 60 ms
        // have passed, it stays at 50.
        if (deltaInMilliseconds < fiberState.delayMilliseconds)
        {
            fiberState.delayMilliseconds -= (int)currentTime.Subtract(LastActivity).TotalMilliseconds;
        }

        pendingSubscriptions.Add(b);
        StartTask(fiberState.RunAsync);
        // LastActivity is set after the task starts, so the next call measures its gap from this
        // call.
        LastActivity = currentTime;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessPendingUpdates(ViewerProfile b)
    {
        var messageType = b.Attributes[MessageTypeTag];
        var systemMessage = b.Attributes[SystemMessageTag];
        var planName = b.Attributes[PlanNameTag];
        var sentAt = b.Attributes[SentTimestampTag];
        var cumulativeMonths = ParseInt(GetTagValue(b.Attributes, CumulativeMonthsTag));
        var streakMonths = ParseInt(GetTagValue(b.Attributes, StreakMonthsTag));
        var multiMonthDuration = ParseInt(GetTagValue(b.Attributes, MultiMonthDurationTag));
        var giftOrigin = b.Attributes[GiftOriginTag];

        bool isGift = false;
        int numGifted = 1;

        // A message whose gift origin was seeded by RaiseUserStateChanged counts as a gift.
        // GiftCount is the batch total, while pendingCounts counts down how many messages remain.
        // Example: a batch seeded with 3 reports IsGift true and GiftCount 3 on each of the next
        // three messages with that origin; the third brings the counter to 0 and both entries are
        // removed.
        if (pendingCounts.ContainsKey(giftOrigin))
        {
            numGifted = _AI7ExYprg20mmhq87gpJFmu6mud[giftOrigin];
            pendingCounts[giftOrigin]--;
            isGift = true;
        }

        // The cleanup runs before the subscriber check, so the counters stay correct even when
        // messageReceived has no handlers.
        if (pendingCounts.ContainsKey(giftOrigin) && pendingCounts[giftOrigin] <= 0)
        {
            pendingCounts.Remove(giftOrigin);
            _AI7ExYprg20mmhq87gpJFmu6mud.Remove(giftOrigin);
        }

        var isDefaultChannel = ValuesMatch(b.Category, DefaultChannel);

        if (messageReceived == null)
        {
            return;
        }

        MessageEventArgs2 gainedSubInfo = new MessageEventArgs2()
        {
            UserId = b.Category,
            UserName = b.Note,
            DisplayName = b.DisplayName,
            SentAt = ParseTimestamp(sentAt),
            IsDefaultChannel = isDefaultChannel,
            CumulativeMonths = cumulativeMonths,
            MultiMonthDuration = multiMonthDuration,
            StreakMonths = streakMonths,
            IsGift = isGift,
            GiftCount = numGifted,
            SystemMessage = systemMessage,
            PlanName = planName,
            MessageType = messageType,
            Badges = b.Notices
        };

        messageReceived.Invoke(this, gainedSubInfo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseUserStateChanged(ViewerProfile b)
    {
        var isDefaultChannel = ValuesMatch(b.Category, DefaultChannel);
        var giftOrigin = b.Attributes[GiftBatchTag];
        var giftCount = ParseInt(ReadTagValue(b.Attributes, GiftCountTag));
        var senderCount = ParseInt(ReadTagValue(b.Attributes, SenderCountTag));
        var sentAt = b.Attributes[SentTimestampTag];

        // Both dictionaries are seeded before the subscriber check. A later batch with the same id
        // overwrites the earlier counts instead of adding to them. Messages for this origin
        // handled before this call are reported with IsGift false and GiftCount 1.
        pendingCounts[giftOrigin] = giftCount;
        _AI7ExYprg20mmhq87gpJFmu6mud[giftOrigin] = giftCount;

        if (userStateReceived == null)
        {
            return;
        }

        UserStateEventArgs invokeChatBanEvent = new UserStateEventArgs
        {
            UserId = b.Category,
            UserName = b.Note,
            DisplayName = b.DisplayName,
            IsDefaultChannel = isDefaultChannel,
            GiftCount = giftCount,
            SenderCount = senderCount,
            SentAt = ParseTimestamp(sentAt)
        };

        userStateReceived.Invoke(this, invokeChatBanEvent);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseWhisperReceived(ViewerProfile b)
    {
        if (whisperReceived != null)
        {
            var count = ParseInt(FindTagValue(b.Attributes, AmountTag));
            var system = ValuesMatch(b.Attributes[AnonymousTag], AnonymousValue);
            // ReplyCount falls back to 0 when ReplyCountCheckTag is absent.
            var replyCount = b.Attributes.ContainsKey(ReplyCountCheckTag) ? ParseInt(b.Attributes[ReplyCountTag]) : 0;
            var sentAt = b.Attributes[WhisperTimestampTag];

            var invokeParticipantChangeEvent = new WhisperEventArgs
            {
                UserId = b.Category,
                UserName = b.Note,
                DisplayName = b.DisplayName,
                Role = b.Role,
                SentAt = ParseTimestamp(sentAt),
                Amount = count,
                IsAnonymous = system,
                ReplyCount = replyCount,
                Color = b.Color,
                Emotes = b.Badges,
                Badges = b.Notices,
                Message = b.Message ?? string.Empty
            };

            whisperReceived.Invoke(this, invokeParticipantChangeEvent);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseNoticeReceived(ViewerProfile b)
    {
        if (noticeReceived != null)
        {
            // Without a timestamp tag no notice event is raised at all.
            if (!b.Attributes.TryGetValue(NoticeTimestampTag, out string emoteSetId))
            {
                return;
            }

            var invokeEmoteSetUpdateEvent = new NoticeEventArgs
            {
                UserId = b.Category,
                UserName = b.Note,
                DisplayName = b.DisplayName,
                Role = b.Role,
                SentAt = ParseTimestamp(emoteSetId),
                Color = b.Color,
                Emotes = b.Badges,
                Badges = b.Notices,
                Message = b.Message ?? string.Empty
            };

            noticeReceived.Invoke(this, invokeEmoteSetUpdateEvent);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseClearChat(ViewerProfile b)
    {
        // Announcement color falls back to "0" when the tag is absent.
        if (!b.Attributes.TryGetValue("msg-param-color", out string announcementColor))
        {
            announcementColor = "0";
        }

        // The message id is taken only if present; otherwise it stays at its out default and is
        // passed on as such.
        b.Attributes.TryGetValue(MessageIdTag, out string displayname);

        if (clearChatReceived == null)
        {
            return;
        }

        var globalUserStateEvent = new SubscriptionChatMessage
        {
            MessageId = displayname,
            UserId = b.Category,
            UserName = b.Note,
            DisplayName = b.DisplayName,
            Role = b.Role,
            IsSubscriber = b.IsSubscriber || b.IsModerator,
            Color = b.Color,
            Emotes = b.Badges,
            Badges = b.Notices,
            Message = b.Message ?? string.Empty,
            MonthsSubscribed = b.Level,
            AnnouncementColor = announcementColor
        };

        clearChatReceived.Invoke(this, globalUserStateEvent);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseUserNoticeReceived(ViewerProfile b)
    {
        b.Attributes.TryGetValue(MessageIdTag, out string roomId);

        var baseAmount = ParseInt(b.Attributes[BaseAmountTag]);
        var currencyCode = b.Attributes[CurrencyCodeTag];
        var currencyExponent = ParseInt(b.Attributes[CurrencyExponentTag]);
        // The amount is scaled by powers of ten. Example: base 1500 with exponent 2 gives 1500 /
        // 100 = 15.0. The int base is divided by a double, so fractions are kept.
        double donationAmount = baseAmount / Power(10d, currencyExponent);
        var charityName = ReplaceText(b.Attributes[CharityNameTag], CharityNameSearch, CharityNameReplacement);

        if (userNoticeReceived == null)
        {
            return;
        }

        var invokeRoomStateChangeEvent = new CharityDonationEventArgs
        {
            MessageId = roomId,
            UserId = b.Category,
            UserName = b.Note,
            DisplayName = b.DisplayName,
            Role = b.Role,
            IsSubscriber = b.IsSubscriber || b.IsModerator || b.IsRoleResolved,
            Color = b.Color,
            BaseAmount = baseAmount,
            CurrencyCode = currencyCode,
            CurrencyExponent = currencyExponent,
            DonationAmount = donationAmount,
            CharityName = charityName,
            Badges = b.Notices,
            MonthsSubscribed = b.Level
        };

        userNoticeReceived.Invoke(this, invokeRoomStateChangeEvent);
    }
}
