/*
 * Turns tagged IRC messages into typed events on CharityClient and queues outgoing items for a
 * delayed flush. QueueItem adds an item to pendingMessages and starts FlushPendingMessagesAsync on
 * the thread pool, shortening a 50 ms wait by the time since LastActivity. HandleEntryStored and
 * HandleEntryExpired share entryCounts and entryLimits, keyed by one tag value. A stored message
 * sets both dictionaries to its count, and each matching expired message decrements the count and
 * reports the stored limit as its bulk size. Every handler raises its event only when that event
 * has subscribers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

public partial class CharityClient : IrcClientBase
{
    /// <summary>
    /// Calls closer together than 50 ms wait only for the rest of that window, measured from the
    /// previous call.
    /// </summary>
    private void QueueItem(CacheItem item)
    {
        // Example: with LastActivity 20 ms ago, elapsed is 20 and delay becomes 50 - 20 = 30 ms.
        // After 80 ms the condition is false and delay stays 50.
        var delay = 50;
        var now = DateTime.Now;
        var elapsed = now.Subtract(LastActivity);

        if (elapsed.TotalMilliseconds < delay)
        {
            delay -= (int)elapsed.TotalMilliseconds;
        }

        // The earlier source is handed to CommonUtils.ShutdownCancellationTokenSource before the
        // field is replaced, so each queued item leaves a new source in
        // _0KARc4NGUAG8IXoDvRdZSDzNECR.
        CommonUtils.ShutdownCancellationTokenSource(_0KARc4NGUAG8IXoDvRdZSDzNECR);
        _0KARc4NGUAG8IXoDvRdZSDzNECR = new CancellationTokenSource();

        pendingMessages.Add(item);
        // The flush is not awaited, so QueueItem returns at once. The lambda captures the delay
        // computed above.
        Task.Run(() => FlushPendingMessagesAsync(delay));

        // LastActivity is set to this call's time, so the next call measures its gap from here.
        LastActivity = now;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleEntryExpired(IrcMessage message)
    {
        // Recipient fields are passed through as read; only the notice goes through
        // UnescapeTagValue.
        var recipientDisplayName = message.Tags[Module.s<string>(-266213056)];
        var recipientId = message.Tags[Module.r<string>(-1927158874)];
        var recipientName = message.Tags[Module.r<string>(182863513)];

        var notice = message.Tags[Module.s<string>(-1041555009)];
        // int.Parse throws if the tag value is not an integer, so a malformed number stops the
        // handler before any bookkeeping.
        var duration = int.Parse(GetTagValue(message.Tags, Module.s<string>(-496004919)));
        var totalLength = int.Parse(GetTagValue(message.Tags, Module.s<string>(-1314330054)));
        var streakLength = int.Parse(GetTagValue(message.Tags, Module.q<string>(1582441369)));

        var key = message.Tags[Module.s<string>(1162136942)];
        var isBulk = false;
        var bulkSize = 1;

        // A key recorded by HandleEntryStored marks this message as part of a batch. BulkSize
        // takes the stored limit and the remaining count drops by one. Example: a stored count of
        // 3 gives BulkSize 3 on three expirations, leaving counts 2, 1, then 0.
        if (entryCounts.ContainsKey(key))
        {
            bulkSize = entryLimits[key];
            entryCounts[key]--;
            isBulk = true;
        }

        // At zero both entries are removed together, which keeps the two dictionaries in step. A
        // later message with the same key is then reported as a single, non-bulk entry.
        if (entryCounts.ContainsKey(key) && entryCounts[key] <= 0)
        {
            entryCounts.Remove(key);
            entryLimits.Remove(key);
        }

        // The static string.Equals is an ordinal, case-sensitive comparison of the channel with
        // ApiBaseAddress.
        var isOwnChannel = string.Equals(message.Channel, ApiBaseAddress);

        // The batch bookkeeping above runs before this check, so counts stay right even with no
        // subscribers.
        if (EntryExpired == null)
        {
            return;
        }

        EntryExpired.Invoke(this, new EntryExpiredEventArgs
        {
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            Notice = UnescapeTagValue(notice),
            IsOwnChannel = isOwnChannel,
            Duration = duration,
            StreakLength = streakLength,
            TotalLength = totalLength,
            IsBulk = isBulk,
            BulkSize = bulkSize,
            RecipientId = recipientId,
            RecipientName = recipientName,
            RecipientDisplayName = recipientDisplayName,
            DisplayName = message.DisplayName
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleEntryStored(IrcMessage message)
    {
        var isOwnChannel = string.Equals(message.Channel, ApiBaseAddress);
        var key = message.Tags[Module.q<string>(-267144832)];

        var count = int.Parse(GetTagValue(message.Tags, Module.o<string>(1461768590)));
        var total = int.Parse(GetTagValue(message.Tags, Module.q<string>(-1142706717)));
        var notice = message.Tags[Module.o<string>(-490826893)];

        // entryCounts is the part HandleEntryExpired consumes, while entryLimits keeps the
        // original size to report as BulkSize. A second stored message with the same key
        // overwrites both.
        entryCounts[key] = count;
        entryLimits[key] = count;

        if (EntryStored == null)
        {
            return;
        }

        EntryStored.Invoke(this, new EntryStoredEventArgs
        {
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            IsOwnChannel = isOwnChannel,
            Count = count,
            Total = total,
            Notice = UnescapeTagValue(notice)
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleLoadCompleted(IrcMessage message)
    {
        // Returning before any parsing means malformed tags raise no exception when nobody
        // listens.
        if (LoadCompleted == null)
        {
            return;
        }

        var months = int.Parse(GetTagValue(message.Tags, Module.r<string>(-416516663)));
        // IsFlagged is true only on an exact, case-sensitive match with one fixed value.
        var isFlagged = string.Equals(message.Tags[Module.q<string>(147345502)], Module.s<string>(-314154889));

        var streak = 0;

        // This tag is optional; without it Streak stays 0.
        if (message.Tags.ContainsKey(Module.p<string>(898865085)))
        {
            streak = int.Parse(message.Tags[Module.p<string>(898865085)]);
        }

        var notice = message.Tags[Module.q<string>(-1665979787)];

        LoadCompleted.Invoke(this, new LoadCompletedEventArgs
        {
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            Role = message.Role,
            Notice = UnescapeTagValue(notice),
            Months = months,
            IsFlagged = isFlagged,
            Streak = streak,
            UserId = message.UserId,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Message = message.Text ?? string.Empty
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleReadRequested(IrcMessage message)
    {
        if (ReadRequested == null)
        {
            return;
        }

        // Without the notice tag the message is dropped and no event is raised.
        if (!message.Tags.TryGetValue(Module.q<string>(-1665979787), out string notice))
        {
            return;
        }

        ReadRequested.Invoke(this, new ReadRequestedEventArgs
        {
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            Role = message.Role,
            Notice = UnescapeTagValue(notice),
            UserId = message.UserId,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Message = message.Text ?? string.Empty
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleWriteRequested(IrcMessage message)
    {
        // A missing tag falls back to a default kind, so handlers still receive a Kind value.
        if (!message.Tags.TryGetValue(Module.s<string>(1820103638), out string kind))
        {
            kind = Module.q<string>(-1287750365);
        }

        // rewardId is left null when the tag is absent.
        message.Tags.TryGetValue(Module.r<string>(1254078388), out string rewardId);

        if (WriteRequested == null)
        {
            return;
        }

        // IsPrivileged here covers broadcaster and moderator, while QueryCompleted and
        // StatsUpdated also count VIPs. A null Text becomes an empty Message.
        WriteRequested.Invoke(this, new WriteRequestedEventArgs
        {
            RewardId = rewardId,
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            Role = message.Role,
            IsPrivileged = message.IsBroadcaster || message.IsModerator,
            UserId = message.UserId,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Message = message.Text ?? string.Empty,
            MessageId = message.MessageId,
            Kind = kind
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleQueryCompleted(IrcMessage message)
    {
        // sender stays null when its tag is missing. The amount, currency and decimal tags below
        // are required and parsed unconditionally.
        message.Tags.TryGetValue(Module.s<string>(-790271555), out string sender);

        var amount = int.Parse(message.Tags[Module.r<string>(687105575)]);
        var currency = message.Tags[Module.s<string>(365303398)];
        var decimalPlaces = int.Parse(message.Tags[Module.p<string>(679892072)]);
        // The integer amount is scaled by its decimal places. Example: amount 500 with 2 places
        // gives 500 / 10^2 = 5.0.
        var value = amount / Math.Pow(10d, decimalPlaces);

        // The description gets one substring replaced by another instead of going through
        // UnescapeTagValue like the Notice fields.
        var description = message.Tags[Module.s<string>(183453368)].Replace(Module.r<string>(1243970592), Module.s<string>(-383588313));

        if (QueryCompleted == null)
        {
            return;
        }

        QueryCompleted.Invoke(this, new QueryCompletedEventArgs
        {
            Sender = sender,
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            Role = message.Role,
            IsPrivileged = message.IsBroadcaster || message.IsModerator || message.IsVip,
            UserId = message.UserId,
            Amount = amount,
            Currency = currency,
            DecimalPlaces = decimalPlaces,
            Value = value,
            Description = description,
            DisplayName = message.DisplayName,
            MessageId = message.MessageId
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleStatsUpdated(IrcMessage message)
    {
        message.Tags.TryGetValue(Module.q<string>(121404895), out string sender);

        var amount = int.Parse(message.Tags[Module.o<string>(-1504245351)]);
        var currency = message.Tags[Module.p<string>(-522941630)];

        var campaignId = message.Tags[Module.p<string>(320367532)];
        var decimalPlaces = int.Parse(message.Tags[Module.q<string>(-412188480)]);
        // Same scaling as HandleQueryCompleted: amount 12345 with 2 decimal places yields 123.45,
        // while campaignId passes through unparsed.
        var value = amount / Math.Pow(10d, decimalPlaces);

        if (StatsUpdated == null)
        {
            return;
        }

        StatsUpdated.Invoke(this, new StatsUpdatedEventArgs
        {
            Sender = sender,
            Channel = message.Channel,
            ChannelId = message.ChannelId,
            Timestamp = message.Timestamp,
            Role = message.Role,
            IsPrivileged = message.IsBroadcaster || message.IsModerator || message.IsVip,
            UserId = message.UserId,
            CampaignId = campaignId,
            Amount = amount,
            Currency = currency,
            DecimalPlaces = decimalPlaces,
            Value = value,
            UserName = message.UserName,
            DisplayName = message.DisplayName,
            Message = message.Text ?? string.Empty,
            MessageId = message.MessageId
        });
    }
}
